/// <summary>
/// Summary description for authInfo
/// </summary>
/// 
[System.Serializable]
public class authInfo
{
	public authInfo()
	{
    
  }
  /// <summary>
  /// The constructor sets nothing, so usuario and password start null.
  /// </summary>
  public string usuario { get; set; }
  public string password { get; set; }
}
