using UnityEngine;
using UnityEngine.SceneManagement;
using Object = UnityEngine.Object;

#if UNITY_EDITOR
using UnityEditor;
#endif

public class GlobalExceptionCatcher : MonoBehaviour
{
    private void OnEnable()
    {
    }

    private void HandleException(string condition, string stackTrace, LogType type)
    { }
}
