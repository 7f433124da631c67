/// <summary>
/// Message box group for ShowMessageBox: 1 shows OK only, 3 shows OK and Cancel.
/// </summary>
public enum MESSAGE_TYPE
{
    MESSAGE_BOX_1 = 1,
    MESSAGE_BOX_3 = 3,
}
