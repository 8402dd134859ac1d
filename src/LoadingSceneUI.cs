/*
 * Loads NextSceneName asynchronously with activation held back, while a progress bar runs from 0
 * to 30 percent. Update works in three phases: before loading starts it counts to 5; during
 * loading it follows the load progress; once loading is done it counts to 30 and then allows the
 * scene to activate.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System.Collections;

public class LoadingSceneUI : MonoBehaviour {
    public Text _progress;
    public Slider slider;

    public string NextSceneName = "ARScene";

    /// <summary>
    /// Stays null until StartLoading runs after the first end of frame, which is when the first
    /// phase of Update applies.
    /// </summary>
    AsyncOperation async=null; 
    int displayProgress=0;
    int toProgress=0;

    void Start()
    {
        StartCoroutine(StartLoading(NextSceneName));
    }

    IEnumerator StartLoading(string scene)
    {
        yield return new WaitForEndOfFrame();
       async=SceneManager.LoadSceneAsync(scene);
       // While activation is disallowed, Unity holds progress at 0.9, which is why Update treats
       // 0.9 as loaded.
       async.allowSceneActivation = false;//禁止跳转
       yield return async;
    }

    void Update()
    {
        if (async == null)
        {
            toProgress = 5;
            if (displayProgress < toProgress)
            {
                displayProgress++;
                SetLoadingPercentage(displayProgress);
            }
        }
        else if (async.progress < 0.9f)
        {
            if (async.progress >= 0.05f)
            {
                //更新进度条数字
                toProgress = (int)(async.progress * 30);
                while (displayProgress < toProgress)
                {
                    displayProgress++;
                    SetLoadingPercentage(displayProgress);
                }
            }

        }
        else
        {
            // Counts up one per frame to 30 and only then allows activation; from 26, for example,
            // that takes four frames.
            toProgress = 30;
            if (displayProgress < toProgress)
            {
                displayProgress++;
                SetLoadingPercentage(displayProgress);
            }
            else
            {
                async.allowSceneActivation = true;//继续加载场景，跳转
            }
                           
        }      
    }

    void SetLoadingPercentage(int displayProgress)
        {

            _progress.text = displayProgress + "%";
            slider.value = displayProgress / 100f;
        }
    }
