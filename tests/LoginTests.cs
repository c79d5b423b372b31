/*
 * Checks the login screen and the role-dependent menu by running command scripts through
 * Pantalla.Run. Each test logs in with fixed stub credentials and then inspects the printed tree.
 * It checks which of the three menu panels exists, the user name shown, the highlight on the
 * chosen option, and the state left after a logout or a failed login.
 */
using Xunit;

public class LoginTests
{
    const string Entidad = "type Authentication.txtUsuario clinica\ntype Authentication.txtContraseña clinica1\nclick Authentication.btnIngresar_click\nwait\n";

    [Fact]
    public void EmptyLoginPlaysWrongLoginAndSendsNothing()
    {
        // Typing into a panel must only print an error line, not raise an exception; pressing
        // login with both fields empty plays the WrongLogin animation and sends no request.
        string output = Pantalla.Run("type Authentication.pnlActual admin\nclick Authentication.btnIngresar_click\nshow MainScreen/MainArea/Login");
        Assert.Contains("error: no such control: Authentication.pnlActual", output);
        Assert.DoesNotContain("exception", output);
        Assert.Contains("Panel animator: WrongLogin", output);
        Assert.DoesNotContain("ENVIADO", output);
    }

    [Theory]
    [InlineData("supervisor", "super1", "mnuFull", "Supervisor General")]
    [InlineData("colegio", "colegio1", "mnuColegio", "Colegio Medico")]
    [InlineData("clinica", "clinica1", "mnuFull", "Clinica del Sur")]
    [InlineData("medico", "medico1", "mnuAuditoria", "Perez, Juan")]
    public void EachRoleSeesItsMenu(string usuario, string password, string menu, string nombre)
    {
        string output = Pantalla.Run("type Authentication.txtUsuario " + usuario + "\ntype Authentication.txtContraseña " + password + "\nkey Return\nwait\nshow");
        Assert.Contains("txtUserName \"" + nombre + "\"", output);
        // Exactly one of the three menus exists for each role: Line finds a line only for the
        // expected one.
        foreach (var other in new[] { "mnuFull", "mnuColegio", "mnuAuditoria" })
            Assert.Equal(other == menu, Pantalla.Line(output, other) != null);
        Assert.Null(Pantalla.Line(output, "Login"));
        Assert.NotNull(Pantalla.Line(output, "Inicio"));
    }

    [Fact]
    public void WrongPasswordShowsNoMenu()
    {
        // A wrong password animates the panel and never builds the menu.
        string output = Pantalla.Run("type Authentication.txtUsuario clinica\ntype Authentication.txtContraseña otra\nclick Authentication.btnIngresar_click\nwait\nshow");
        Assert.Contains("Panel animator: WrongLogin", output);
        Assert.Null(Pantalla.Line(output, "menuPanel"));
    }

    [Fact]
    public void MenuClickHighlightsItsOptionAndTheNextMovesIt()
    {
        // The escaneo option opens an external URL and lights up; choosing auditoria next must
        // move the colour to it and leave escaneo's light without a colour.
        string output = Pantalla.Run(Entidad + "menu escaneo\nshow MainScreen/MainArea/menuPanel/mnuFull/escaneo\nmenu auditoria\nwait\nshow MainScreen/MainArea/menuPanel/mnuFull");
        Assert.Contains("open url: http://scanner.example/picscan/picscan.application", output);
        string[] shows = output.Split(new[] { "> show" }, System.StringSplitOptions.None);
        Assert.Contains("Light (#FF9900)", shows[1]);
        string mnuFull = shows[2];
        Assert.Contains("auditoria (button)\n    Light (#FF9900)", mnuFull.Replace("\r", ""));
        Assert.Contains("escaneo (button)\n    Light\n", mnuFull.Replace("\r", ""));
    }

    [Fact]
    public void LogoutClearsTheFormAndTheNextRoleSeesOnlyItsMenu()
    {
        // Logout must clear the login fields and focus the user field; a second login as another
        // role must show only that role's menu, and that menu must still open its screens.
        string output = Pantalla.Run(Entidad + "menu ordenDeConsulta\nwait\nmenu logout\nshow\ntype Authentication.txtUsuario colegio\ntype Authentication.txtContraseña colegio1\nclick Authentication.btnIngresar_click\nwait\nshow\nmenu auditoria\nwait\nshow MainScreen/MainArea");
        string[] shows = output.Split(new[] { "> show" }, System.StringSplitOptions.None);
        Assert.Contains("txtUsuario [] (focused)", shows[1]);
        Assert.Contains("txtContraseña []", shows[1]);
        Assert.Null(Pantalla.Line(shows[1], "menuPanel"));
        Assert.NotNull(Pantalla.Line(shows[2], "mnuColegio"));
        Assert.Null(Pantalla.Line(shows[2], "mnuFull"));
        Assert.DoesNotContain("exception", output);
        Assert.NotNull(Pantalla.Line(shows[3], "Auditoria"));
    }
}
