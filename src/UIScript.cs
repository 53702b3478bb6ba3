/*
 * Shows debug text from the cloud-save and purchase managers in one Text field, so the latest
 * message from either source replaces the previous one.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIScript : MonoBehaviour {

    public static UIScript Instance { get; private set; }

    [SerializeField]
    private Text statusTxt;

    private void Awake()
    {
        // Every Awake overwrites Instance, so the most recent copy wins.
        Instance = this;

        PlayGamesScript.Instance.DebugMessageEvent += OnDebugMessage;
    }

    void Start () {
        PurchaseManager.Instance.DebugMsg += OnDebugMsg;
    }

    private void OnDebugMsg(string obj)
    {
        statusTxt.text = obj;
    }

    private void OnDebugMessage(string obj)
    {
        statusTxt.text = obj;
    }
}
