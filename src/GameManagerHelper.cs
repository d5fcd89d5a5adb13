using Algorithm;
using InterfaceClass;
using System;
using UnityEngine;
using UnityEngine.SceneManagement;

public class GameManagerHelper : MonoBehaviour
{
    public static string ScriptName = string.Empty;
    public static string HelpUrl = string.Empty;
    private IAutoSaveCtrl autoSaveCtrl;
    public static Coordinate coordinate;
    private IReturnCtrl returnCtrl;

    private void Awake()
    {
        // ScriptName must be set before this scene loads, and it must be a name Type.GetType can
        // resolve.
        var script = gameObject.AddComponent(Type.GetType(ScriptName));

        autoSaveCtrl = script as IAutoSaveCtrl;
        returnCtrl = script as IReturnCtrl;
    }

    /// <summary>
    /// A list screen that finds its auto-save file builds no points in its Start. The file is
    /// loaded once every Start has run, since the screen sets its name and popItems there.
    /// </summary>
    private void Start()
    {
        Invoke("loadAutoFile", 0);
    }

    private void loadAutoFile()
    {
        if (autoSaveCtrl != null && SettingParas.isAutoSave && SettingParas.fileName == string.Empty && autoSaveCtrl.isAutoFileExist)
        {
            autoSaveCtrl.autoLoadFile();
        }
    }

    private void Update()
    {
        // On Android the back button arrives as Escape.
        if(Input.GetKeyDown(KeyCode.Escape) && returnCtrl != null)
        {
            returnCtrl.returnBtnClicked();
        }
    }

    private void OnApplicationPause(bool isPause)
    {
        // A pause of true means the app is going to the background. Only components that implement
        // IAutoSaveCtrl are saved, and only while autosave is enabled.
        if(isPause && autoSaveCtrl != null && SettingParas.isAutoSave)
        {
            autoSaveCtrl.autoSaveFile();
        }
    }
}
