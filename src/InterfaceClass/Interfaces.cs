/*
 * Declares the interfaces that GameSceneFactory looks up on the GameManager object's components; a
 * screen script takes part in a feature by implementing its interface. IHelpCtrl, which has no
 * members, is only checked for presence.
 */
namespace InterfaceClass
{
    /// <summary>
    /// 返回按钮与返回键（GameManagerHelper、GameSceneFactory调用）
    /// </summary>
    public interface IReturnCtrl
    {
        void returnBtnClicked();
    }

    /// <summary>
    /// 有帮助说明的场景，GameSceneFactory为其打开帮助面板
    /// </summary>
    public interface IHelpCtrl
    {
    }

    /// <summary>
    /// 场景元素建立后由GameSceneFactory调用一次
    /// </summary>
    public interface ISetCtrl
    {
        void setInstructElements();
    }

    /// <summary>
    /// Optional: GameSceneFactory wires ClearBtn only if a component implements this.
    /// </summary>
    public interface IClearCtrl
    {
        void clearBtnClicked();
    }

    /// <summary>
    /// 保存按钮：typeStr、spriteStr由GameSceneFactory从场景的XML设置
    /// </summary>
    public interface ISaveCtrl
    {
        string typeStr { get; set; }
        string spriteStr { get; set; }
        void saveFile(string fileName);
    }

    /// <summary>
    /// Required: GameSceneFactory subscribes calculateBtnClicked without a null check.
    /// </summary>
    public interface ICalculateCtrl
    {
        void calculateBtnClicked();
    }

    public interface ISelectedCtrl
    {
    }

    /// <summary>
    /// 控制点的删除按钮确认后调用
    /// </summary>
    public interface IDeleteItemCtrl
    {
        void deleteCurrentHItem();
    }

    public interface IExtendCtrl
    {
    }

    /// <summary>
    /// 自动保存：暂停时保存；开启自动保存且有自动保存文件时，Start之后载入
    /// </summary>
    public interface IAutoSaveCtrl
    {
        bool isAutoFileExist { get; }
        void autoSaveFile();
        void autoLoadFile();
    }
}
