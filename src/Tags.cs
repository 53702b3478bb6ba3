public class Tags
{
    /// <summary>
    /// The name of the local save file of the chapters' progress.
    /// </summary>
    public const string SAVE_NAME = "Progress";
}
