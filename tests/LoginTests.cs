using Xunit;

public class LoginTests
{
    [Fact]
    public void EmptyLoginPlaysWrongLoginAndSendsNothing()
    {
        string output = Pantalla.Run("click Authentication.btnIngresar_click\nshow MainScreen/MainArea/Login");
        Assert.Contains("Panel animator: WrongLogin", output);
        Assert.DoesNotContain("ENVIADO", output);
    }
}
