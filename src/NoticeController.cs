/*
 * Declares the JSON shapes for a notice feature: a list request, its reply of tab labels plus
 * notices, and a request for a single notice by id. The component's own Start and Update are
 * empty.
 */
using UnityEngine;
using UnityEngine.UI;

public class NoticeController : MonoBehaviour
{
    [System.Serializable]
    public class SendNoticeList
    {
        public string version;
        public string user_id;
        public string verification_data;
        public string type;
    }

    [System.Serializable]
    public class GetNoticeList
    {
        /// <summary>
        /// Tab holds one label string each for the update, friend and issue tabs.
        /// </summary>
        public Tab tab;
        public Notice[] notice;
    }

    [System.Serializable]
    public class Tab
    {
        public string update;
        public string friend;
        public string issue;
    }

    [System.Serializable]
    public class Notice
    {
        public int notice_id;
        public string type;
        public string title;
        public string body;
        public string body_image;
        public System.DateTime created;
    }

    [System.Serializable]
    public class SendNoticeGet
    {
        public string version;
        public string user_id;
        public string verification_data;
        /// <summary>
        /// Identifies which notice to fetch, matching a Notice.notice_id taken from a list reply.
        /// </summary>
        public int notice_id;
    }

    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
