/// <summary>
/// A dialog's answer indices: OK and cancel; other buttons follow from 2.
/// </summary>
public enum DIALOGRESPONSE
{
    YES = 0,
    NO = 1
}
