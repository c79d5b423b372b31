/// <summary>
/// Summary description for login
/// </summary>
/// 
[System.Serializable]
public class login
{
    public int id { get; set; }
    public string usuario { get; set; }
    public string nombre { get; set; }
    public login(int idLogin)
    {
        id = idLogin;
    }
    public login() { }
}
