/*
 * Declares the list scene's display modes and the image styles chosen when stored bytes are
 * converted to sprites.
 */
namespace InterfaceClass
{
    /// <summary>
    /// 列表场景的状态，默认为输入数据
    /// </summary>
    public enum SceneMode
    {
        InputData,
        SmallResultOutput,
        BigResultOutput
    }

    /// <summary>
    /// 图片的式样（StaticFunctions.convertBytesToSprite）
    /// </summary>
    public enum ImageStyle
    {
        GameImage1,
        GameImage2,
        GameImage3,
        HelpImage
    }
}
