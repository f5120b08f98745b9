/// <summary>
/// Event data pairing a checked permission with its request code.
/// </summary>
public class CheckEventArgs : System.EventArgs
{
    public int requestCode { get; set; }
    public string permission { get; set; }
}
