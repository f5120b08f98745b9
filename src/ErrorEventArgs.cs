/// <summary>
/// Permission-check event data that also carries an error message.
/// </summary>
public class ErrorEventArgs : CheckEventArgs
{
    public string message { get; set; }
}
