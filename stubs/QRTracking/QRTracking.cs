// Stand-in for the QR code tracking of the headset (QRTracking): the camera is a device and is not
// rebuilt. The host reports a code seen at a pose; while tracking and enabled, the visualizer
// instantiates its prefab there and the manager reports success and the content; one second later
// the visualizer runs HiddenScripts, which disables itself and the manager.
using System.Collections.Generic;
using UnityEngine;

namespace QRTracking
{
    public class QRCodesManager : MonoBehaviour
    {
        public static QRCodesManager Instance { get; private set; }

        public bool isRecogniszeSucceed;
        public string QRContent;
        public bool IsTracking { get; private set; }

        private void Awake() => Instance = this;

        public void StartQRTracking() => IsTracking = true;
        public void StopQRTracking() => IsTracking = false;

        /// <summary>The camera sees a code; nothing happens unless tracking is on and the manager enabled.</summary>
        public bool See(string content, Vector3 position, Quaternion rotation)
        {
            if (!IsTracking || !enabled) return false;
            var visualizer = GetComponent<QRCodesVisualizer>();
            if (visualizer != null && visualizer.enabled) visualizer.Show(position, rotation);
            isRecogniszeSucceed = true;
            QRContent = content;
            return true;
        }
    }

    public class QRCodesVisualizer : MonoBehaviour
    {
        public GameObject qrCodePrefab;
        public int timeBefore;
        public List<GameObject> qrCodesObjectsList = new List<GameObject>();

        internal void Show(Vector3 position, Quaternion rotation)
        {
            qrCodesObjectsList.Add(Instantiate(qrCodePrefab, position, rotation));
            Invoke(nameof(HiddenScripts), 1f);
        }

        /// <summary>Ends the scan: the visualizer and the manager are disabled.</summary>
        public void HiddenScripts()
        {
            enabled = false;
            GetComponent<QRCodesManager>().enabled = false;
        }
    }

    public class QRCode : MonoBehaviour { }
}
