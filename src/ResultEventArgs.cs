/// <summary>
/// Permission request result: the request code plus arrays of denined and granted permissions.
/// </summary>
public class ResultEventArgs : System.EventArgs
{
    public int requestCode { get; set; }
    public string[] denined { get; set; }
    public string[] granted { get; set; }
}
