/*
 * Drives the order-entry screens end to end by feeding command scripts to Pantalla.Run and
 * checking the printed text. The constants are newline-separated scripts that are concatenated
 * into longer ones: Entidad logs in and opens the consulta order menu, Garcia and Fernandez search
 * an afiliado by document, Orden moves on to the second screen, Efector picks the first médico
 * match, and Prestacion adds one practice. Each test splits the output at "> show", so index 1 is
 * the first shown subtree. It then asserts on labels, field values, requests sent to the server
 * and the printed order file.
 */
using System.IO;
using System.Linq;
using Xunit;

public class IngresoOrdenTests
{
    /// <summary>
    /// Shared prefix of every scenario: fills both login fields, presses the login button and opens
    /// the order menu, with a wait after the login and after the menu command.
    /// </summary>
    const string Entidad = "type Authentication.txtUsuario clinica\ntype Authentication.txtContraseña clinica1\nclick Authentication.btnIngresar_click\nwait\nmenu ordenDeConsulta\nwait\n";
    /// <summary>
    /// Document 30111222 is a known afiliado in the stub data, so pressing Return fills the
    /// identification panel instead of opening the message box.
    /// </summary>
    const string Garcia = Entidad + "type IngresoOrden.txtDocumentoTipoNroDocumento 30111222\nkey Return\nwait\n";
    /// <summary>
    /// Second known afiliado; with this one the order screen leaves chkIVA on its placeholder, so
    /// OrderRefusals has to pick an IVA value.
    /// </summary>
    const string Fernandez = Entidad + "type IngresoOrden.txtDocumentoTipoNroDocumento 28999888\nkey Return\nwait\n";
    const string Orden = "click IngresoOrden.btnSiguiente_click\nwait\n";
    /// <summary>
    /// Types a partial name into the efector dropdown and presses its first result, addressed by
    /// the child path inside the dropdown's list content.
    /// </summary>
    const string Efector = "type IngresoOrden2.uiddMedicosEfectores gom\nwait\npress IngresoOrden2.uiddMedicosEfectores/ScrollView/Viewport/Content/#0\n";

    /// <summary>
    /// Builds the commands that add one prestación: opens a new row, searches by codigo and selects
    /// the result at index; code 4201 with index 0 and index 1 yields two different practices,
    /// 420101 and 420102.
    /// </summary>
    static string Prestacion(string codigo, int index = 0)
    {
        return "click IngresoOrden2.btnAddPrestacion_click\ntype IngresoOrden2.txtCodigoPrestacion " + codigo + "\nclick IngresoOrden2.btnBuscarPrestacion_click\nwait\nclick IngresoOrden2.btnSeleccionarPrestacion_click " + index + "\n";
    }

    /// <summary>
    /// Keeps only the text after the last show, so assertions about the final screen ignore earlier
    /// shows that mention the same control.
    /// </summary>
    static string Last(string output) { return output.Substring(output.LastIndexOf("> show")); }

    [Fact]
    public void KnownAfiliadoFillsTheFormByDocumentoAndByCredencial()
    {
        // Looks up the same afiliado twice: first by document, then by credencial number and order
        // number after btnRestablecer clears the form, with a show of each panel.
        string output = Garcia + "show IngresoOrden.pnlIdentificacionTipoNroDocumento\n"
            + "click IngresoOrden.btnRestablecer_click\nwait\nclick IngresoOrden.Credencial_click\ntype IngresoOrden.txtCredencialCredencial 61234567801\ntype IngresoOrden.txtNroOrdenCredencial 01\nclick IngresoOrden.BuscarCredencial_click\nwait\nshow IngresoOrden.pnlIdentificacionCredencial";
        output = Pantalla.Run(output);
        string[] shows = output.Split(new[] { "> show" }, System.StringSplitOptions.None);
        // Each pattern must appear in both panels; the [a-zA-Z]* wildcard covers the differing
        // suffixes of the same field, such as ApellidoTipoNroDocumento versus ApellidoCredencial.
        foreach (var expected in new[] { "Apellido[a-zA-Z]* \\[Garcia\\]", "FechaNacimiento[a-zA-Z]* \\[15/04/1983\\]", "VigenciaHasta[a-zA-Z]* \\[31/12/2030\\]", "InputField \\[OSDE\\]", "InputField \\[OSDE 210\\]", "\\*FEMENINO" })
        {
            Assert.Matches(expected, shows[1]);
            Assert.Matches(expected, shows[2]);
        }
        Assert.Contains("txtCSC [123]", shows[1]);
        Assert.Contains("txtCSC2 [123]", shows[2]);
        // The credencial lookup must have reached the server with both typed values in its path.
        Assert.Contains("/Afiliado/Credencial/61234567801/NroOrden/01", output);
    }

    [Fact]
    public void UnknownAfiliadoOpensTheMsgBoxAndIsCreatedWithItsOrder()
    {
        // Unknown document 40555666 opens the message box; Crear unlocks the fields, the form is
        // filled, and the order is authorized and printed. A second search for the same document
        // must then find the created afiliado.
        string output = Pantalla.Run(Entidad + "type IngresoOrden.txtDocumentoTipoNroDocumento 40555666\nclick IngresoOrden.BuscarTipoNroDocumento_click\nwait\nshow MainScreen/MainArea\n"
            + "click IngresoOrden.msgBoxCrear_click\ntype IngresoOrden.txtApellidoTipoNroDocumento Sosa\ntype IngresoOrden.txtNombreTipoNroDocumento Pedro\n"
            + "type IngresoOrden.txtFechaNacimientoTipoNroDocumento 01021990\ntype IngresoOrden.txtCredencialTipoNroDocumento 777\ntype IngresoOrden.txtVigenciaHastaTipoNroDocumento 31122029\n"
            + "type IngresoOrden.uiddObraSocialTipoNroDocumento iom\nwait\npress IngresoOrden.uiddObraSocialTipoNroDocumento/ScrollView/Viewport/Content/#0\n"
            + "type IngresoOrden.uiddPlanTipoNroDocumento gen\nwait\npress IngresoOrden.uiddPlanTipoNroDocumento/ScrollView/Viewport/Content/#0\n"
            + "key Return\nwait\n" + Efector + Prestacion("4203") + "click IngresoOrden2.btnAutorizar_click\nwait\n"
            + "click IngresoOrden3.Imprimir_click\nwait\nclick IngresoOrden3.NuevaOrden_click\nwait\ntype IngresoOrden.txtDocumentoTipoNroDocumento 40555666\nkey Return\nwait\nshow IngresoOrden.pnlIdentificacionTipoNroDocumento");
        string[] shows = output.Split(new[] { "> show" }, System.StringSplitOptions.None);
        Assert.NotNull(Pantalla.Line(shows[1], "pnlMsgBox"));
        // While the message box is up, the menu is expected in its disabled form.
        Assert.NotNull(Pantalla.Line(shows[1], "mnuDisabled"));
        // The plan search must be scoped to the obra social chosen in the dropdown and must carry
        // the text typed into the plan dropdown.
        Assert.Contains("PlanesObrasSociales/ObraSocial/20/Search/gen", output);
        Assert.Contains("txtApellidoTipoNroDocumento [Sosa]", shows[2]);
        // Dates are typed as bare digits and must be shown back with slashes, 01021990 becoming
        // 01/02/1990.
        Assert.Contains("txtFechaNacimientoTipoNroDocumento [01/02/1990]", shows[2]);
        Assert.Contains("InputField [IOMA GENERAL]", shows[2]);
    }

    [Fact]
    public void MsgBoxReintentarGoesBackToTheSearch()
    {
        // Reintentar closes the box without creating anything: focus returns to the document
        // field, which keeps its text, and the afiliado fields stay locked.
        string output = Pantalla.Run(Entidad + "type IngresoOrden.txtDocumentoTipoNroDocumento 40555666\nkey Return\nwait\nclick IngresoOrden.msgBoxReintentar_click\nshow MainScreen/MainArea");
        Assert.Null(Pantalla.Line(output, "pnlMsgBox"));
        Assert.Contains("txtDocumentoTipoNroDocumento [40555666] (focused)", output);
        Assert.Contains("txtApellidoTipoNroDocumento [] (not interactable)", output);
    }

    [Fact]
    public void OrderWithTwoPrestacionesShowsQuantityAndTotalAndIsAuthorized()
    {
        // Adds two rows from the same search code, at index 0 and index 1, then sets the quantity
        // of the second row (#1) to 2.
        string output = Pantalla.Run(Garcia + Orden + Efector + Prestacion("4201", 0) + Prestacion("4201", 1)
            + "type IngresoOrden2.pnlContainerPrestaciones/#1/Cantidad 2\nshow IngresoOrden2.pnlActual\nclick IngresoOrden2.btnAutorizar_click\nwait\nshow MainScreen/MainArea/IngresoOrden3");
        string[] shows = output.Split(new[] { "> show" }, System.StringSplitOptions.None);
        Assert.Contains("Descripcion \"420102     CONSULTA ESPECIALISTA\"\n      Precio \"1400.00\"\n      Cantidad [2]", shows[1].Replace("\r", ""));
        // Worked total: the first row costs 1000.00 (its price in ArancelWithAndWithoutIncremento)
        // and the second costs 2 × 1400.00 = 2800.00, giving 3800.00 with a total quantity of 3.
        Assert.Contains("txtTotal \"3800.00\"", shows[1]);
        Assert.Equal(3, Regex(output, "\"idPrestacion\":\\d+").Length);
        Assert.Contains("/Auditoria/Add", output);
        // The IngresoOrden3 voucher must carry the afiliado, the efector, the default prescriptor,
        // each row's quantity and price, a barcode texture and the authorization number.
        foreach (var expected in new[] { "Afiliado \"Garcia, Ana\"", "ObraSocial \"OSDE - OSDE 210\"", "MedicoEfector \"(23456) Gomez, Maria\"", "MedicoPrescriptor \"NO APLICA\"",
            "prestaciones2 \"420102     CONSULTA ESPECIALISTA\"", "cantidades2 \"2\"", "aranceles2 \"1400.00\"", "IVA \"EXENTO\"", "codigoBarras texture 300x80", "NroAutorizacionMeldemex \"100017\"",
            "CantidadTotal \"3\"", "ArancelTotal \"3800.00\"" })
            Assert.Contains(expected, shows[2]);
    }

    /// <summary>
    /// Returns every non-overlapping match of pattern in text, in order; tests use it to count
    /// requests or fields in the output.
    /// </summary>
    static string[] Regex(string text, string pattern)
    {
        return System.Text.RegularExpressions.Regex.Matches(text, pattern).Cast<System.Text.RegularExpressions.Match>().Select(m => m.Value).ToArray();
    }

    [Fact]
    public void PrintingWritesOrdenPrintAndNewOrderAsksFirstWhenNotPrinted()
    {
        // Adds the same practice (code 4201, index 1) twice; the assertions below expect the
        // printed file to hold it as one row with quantity 02.
        string output = Pantalla.Run(Garcia + Orden + Efector + Prestacion("4201", 1) + Prestacion("4201", 1)
            + "click IngresoOrden2.btnAutorizar_click\nwait\nclick IngresoOrden3.NuevaOrden_click\nshow IngresoOrden3.pnlActual\nclick IngresoOrden3.btnSalirAtencion\n"
            + "click IngresoOrden3.Imprimir_click\nwait\nclick IngresoOrden3.Imprimir_codigo\nwait\nclick IngresoOrden3.NuevaOrden_click\nwait\nshow MainScreen/MainArea");
        // Asking for a new order before printing must show the attention panel instead of leaving;
        // btnSalirAtencion dismisses it so printing can go ahead.
        Assert.Contains("pnlAtencion", output.Split(new[] { "> show" }, System.StringSplitOptions.None)[1]);
        // The print file is read at a path relative to the per-run Folder and must hold exactly 50
        // lines, with each field at a fixed position.
        string[] lines = File.ReadAllLines(Path.Combine(Pantalla.Folder, "Rio4_Data\\..\\orden.print"));
        Assert.Equal(50, lines.Length);
        Assert.Equal("Clinica del Sur", lines[1]);
        Assert.Equal("Garcia, Ana", lines[2]);
        Assert.Equal("(23456) Gomez, Maria", lines[5]);
        Assert.Equal("100017", lines[9]);
        Assert.Equal("DNI 30111222", lines[10]);
        Assert.Equal(new[] { "420102", "" }, lines.Skip(12).Take(2));
        Assert.Equal("02", lines[30]);
        // Two units at 1400.00 give the 2800.00 total, which appears in the body and again in the
        // last two lines beside the IVA condition.
        Assert.Equal("2800.00", lines[39]);
        Assert.Equal(new[] { "2800.00", "EXENTO" }, lines.Skip(48));
        // Once the order is printed, NuevaOrden must leave the third screen and return to the
        // first.
        Assert.NotNull(Pantalla.Line(Last(output), "IngresoOrden"));
        Assert.Null(Pantalla.Line(Last(output), "IngresoOrden3"));
    }

    [Fact]
    public void PrestacionOfAnotherObraSocialIsRejected()
    {
        // Code 4203 belongs to another obra social, so authorization ends on IngresoOrden5 with an
        // observation and the request carries idEstadoTransaccion 2; NuevaOrden from there returns
        // to the document search.
        string output = Pantalla.Run(Garcia + Orden + Efector + Prestacion("4203") + "click IngresoOrden2.btnAutorizar_click\nwait\nshow MainScreen/MainArea/IngresoOrden5\nclick IngresoOrden5.NuevaOrden_click\nwait\nshow MainScreen/MainArea");
        Assert.Contains("lblObservacion \"La prestación 420301 CONSULTA MEDICA no corresponde a la obra social OSDE del afiliado\"", output);
        Assert.Contains("\"idEstadoTransaccion\":2", output);
        Assert.NotNull(Pantalla.Line(Last(output), "pnlIdentificacionTipoNroDocumento"));
    }

    [Fact]
    public void AfiliadoFormValidation()
    {
        // Opens the create form but fills only the two date fields, with 31021990 (there is no 31
        // February) and 01012020, then tries to continue.
        string output = Pantalla.Run(Entidad + "type IngresoOrden.txtDocumentoTipoNroDocumento 40555666\nkey Return\nwait\nclick IngresoOrden.msgBoxCrear_click\n"
            + "type IngresoOrden.txtFechaNacimientoTipoNroDocumento 31021990\ntype IngresoOrden.txtVigenciaHastaTipoNroDocumento 01012020\nclick IngresoOrden.btnSiguiente_click\nshow IngresoOrden.pnlActual");
        // Every required field, including both dropdowns, must be flagged red while the document
        // label stays plain.
        foreach (var label in new[] { "Apellido", "Nombre", "Credencial", "FechaNacimiento", "VigenciaHasta", "CboObrasSociales", "CboPlanObraSocial" })
            Assert.Contains("lbl" + label + "TipoNroDocumento \"" + label + "TipoNroDocumento\" (red)", output);
        Assert.Contains("lblDocumentoTipoNroDocumento \"DocumentoTipoNroDocumento\"\n", output.Replace("\r", ""));
        Assert.Contains("txtError \"Revise los campos indicados en rojo\"", output);
        // A failed validation must not send any obra social request.
        Assert.DoesNotContain("/ObraSocial/", output);
    }

    [Fact]
    public void CredencialFormChecksItsOwnDatesCscAndObraSocial()
    {
        // The credencial panel has its own date and CSC fields: a bad date and CSC 000 are
        // flagged. After the date is fixed and another obra social and plan are chosen, the same
        // CSC no longer blocks the move to IngresoOrden2.
        string output = Pantalla.Run(Entidad + "click IngresoOrden.Credencial_click\ntype IngresoOrden.txtCredencialCredencial 61234567801\ntype IngresoOrden.txtNroOrdenCredencial 01\nclick IngresoOrden.BuscarCredencial_click\nwait\n"
            + "type IngresoOrden.txtFechaNacimientoCredencial 31021983\ntype IngresoOrden.pnlIdentificacionCredencial/txtCSC2 000\nclick IngresoOrden.btnSiguiente_click\nshow IngresoOrden.pnlActual\n"
            + "type IngresoOrden.txtFechaNacimientoCredencial 15041983\ntype IngresoOrden.uiddObraSocialCredencial osp\nwait\npress IngresoOrden.uiddObraSocialCredencial/ScrollView/Viewport/Content/#0\n"
            + "type IngresoOrden.uiddPlanCredencial pla\nwait\npress IngresoOrden.uiddPlanCredencial/ScrollView/Viewport/Content/#0\nclick IngresoOrden.btnSiguiente_click\nwait\nshow MainScreen/MainArea");
        string[] shows = Pantalla.Shows(output);
        Assert.Contains("lblFechaNacimientoCredencial \"FechaNacimientoCredencial\" (red)", shows[1]);
        Assert.Contains("txtCSC2 [000]\n    lblCsc \"Csc\" (red)", shows[1]);
        Assert.Contains("txtError \"Revise los campos indicados en rojo\"", shows[1]);
        Assert.NotNull(Pantalla.Line(shows[2], "IngresoOrden2"));
        Assert.Null(Pantalla.Line(shows[2], "pnlError"));
    }

    [Fact]
    public void CscOfOsdeMustBeGiven()
    {
        // With the known afiliado's obra social, a CSC of 000 is flagged; choosing another obra
        // social in the dropdown clears the CSC field and locks it.
        string output = Pantalla.Run(Garcia + "type IngresoOrden.pnlIdentificacionTipoNroDocumento/txtCSC 000\nclick IngresoOrden.btnSiguiente_click\nshow IngresoOrden.pnlActual\n"
            + "type IngresoOrden.uiddObraSocialTipoNroDocumento osp\nwait\npress IngresoOrden.uiddObraSocialTipoNroDocumento/ScrollView/Viewport/Content/#0\nshow IngresoOrden.pnlIdentificacionTipoNroDocumento/txtCSC");
        string[] shows = output.Split(new[] { "> show" }, System.StringSplitOptions.None);
        Assert.Contains("lblCsc \"Csc\" (red)", shows[1]);
        Assert.Contains("txtError \"Revise los campos indicados en rojo\"", shows[1]);
        Assert.Contains("txtCSC [] (not interactable)", shows[2]);
    }

    [Fact]
    public void OrderRefusals()
    {
        // Presses Autorizar after each missing piece is supplied, so the refusals appear in order:
        // efector, IVA choice, then at least one prestación.
        string output = Pantalla.Run(Fernandez + Orden + "show IngresoOrden2.chkIVA\nclick IngresoOrden2.btnAutorizar_click\nshow IngresoOrden2.txtError\n" + Efector
            + "click IngresoOrden2.btnAutorizar_click\nshow IngresoOrden2.txtError\npick IngresoOrden2.chkIVA 1\nclick IngresoOrden2.btnAutorizar_click\nshow IngresoOrden2.txtError\n"
            + Prestacion("4202") + "click IngresoOrden2.btnAutorizar_click\nwait\nshow IngresoOrden3.IVA");
        string[] shows = output.Split(new[] { "> show" }, System.StringSplitOptions.None);
        // The asterisk marks the selected option, which here is the placeholder.
        Assert.Contains("chkIVA {*SELECCIONE IVA | APLICA IVA | NO APLICA IVA}", shows[1]);
        Assert.Contains("Debe seleccionar un médico efector", shows[2]);
        Assert.Contains("Debe seleccionar si aplica IVA o no", shows[3]);
        Assert.Contains("Debe cargar al menos una prestación", shows[4]);
        Assert.Contains("IVA \"GRAVADO\"", shows[5]);
        // Refused attempts send nothing, so exactly one /Autorizacion request appears.
        Assert.Single(Regex(output, "/Autorizacion"));
    }

    [Fact]
    public void ArancelWithAndWithoutIncremento()
    {
        // Picking option 1 of cboTipoTransaccion raises the total from 1000.00 to 1300.00, an
        // increment of 30%, and the authorized request must send the raised arancel.
        string output = Pantalla.Run(Garcia + Orden + Efector + Prestacion("420101") + "show IngresoOrden2.txtTotal\npick IngresoOrden2.cboTipoTransaccion 1\nshow IngresoOrden2.txtTotal\n"
            + "click IngresoOrden2.btnAutorizar_click\nwait\n");
        Assert.Contains("txtTotal \"1000.00\"", output);
        Assert.Contains("txtTotal \"1300.00\"", output);
        Assert.Contains("\"arancel\":1300.0", output);
    }
}
