// Stand-in for the ShareSDK sharing service: nothing is sent anywhere. The platform list prints
// what would be shared and answers at once: success when the image file exists, failure when not.
using System.Collections;
using System.IO;
using UnityEngine;

namespace cn.sharesdk.unity3d
{
    public enum ContentType { Auto = 0, Text = 1, Image = 2 }

    public enum ResponseState { Begin, Success, Fail, Cancel }

    public enum PlatformType { Unknown = 0 }

    public class ShareContent
    {
        internal readonly Hashtable fields = new Hashtable();

        public void SetImagePath(string imagePath) { fields["imagePath"] = imagePath; }

        public void SetSite(string site) { fields["site"] = site; }

        public void SetSiteUrl(string siteUrl) { fields["siteUrl"] = siteUrl; }

        public void SetShareType(int shareType) { fields["type"] = shareType; }
    }

    public class ShareSDK : MonoBehaviour
    {
        public delegate void EventHandler(int reqID, ResponseState state, PlatformType type, Hashtable data);

        public EventHandler shareHandler;
        int reqID;

        public int ShowPlatformList(PlatformType[] platforms, ShareContent content, int x, int y)
        {
            string image = (string)content.fields["imagePath"];
            Debug.Log("ShareSDK: share " + image + " (" + content.fields["site"] + ", " + content.fields["siteUrl"] + ")");
            shareHandler?.Invoke(++reqID, File.Exists(image) ? ResponseState.Success : ResponseState.Fail, PlatformType.Unknown, content.fields);
            return reqID;
        }
    }
}
