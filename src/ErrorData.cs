/// <summary>
/// Callback type that hands a failure to its listener as text.
/// </summary>
public class ErrorData
{
    public delegate void OnErrorOccur(string descript);
}
