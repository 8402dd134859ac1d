/*
 * Swaps Mr's material to material[index] only while isFirst is true;
 * SpaceTravelAnimatorAndClipController sets and clears that flag.
 */
using UnityEngine;

public class Yuhangyuan : MonoBehaviour {

    public Material[] material;

    public MeshRenderer Mr;

    public bool isFirst = true;
	
    public void YuhangyuanFoot(int index)
    {
        if (isFirst)
        {
            Mr.material = material[index];
        }
    }
}
