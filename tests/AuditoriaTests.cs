/*
 * Drives the auditoria screen through scripted sessions and checks what the run prints. Each test
 * joins a login and the menu opening with typed, picked, pressed and clicked steps, runs the
 * script with Pantalla.Run, and searches the output. Pantalla.Shows splits that output, and the
 * tests read the first show at index 1, the next at 2, and so on. Searches always go through
 * Buscar, whose trailing wait lets the request finish before the next step.
 */
using System.IO;
using System.Linq;
using Xunit;

public class AuditoriaTests
{

    /// <summary>
    /// After the login steps the script opens the auditoria menu and waits, so the first step of
    /// every test already acts on that screen.
    /// </summary>
    static string Login(string usuario, string password) { return Pantalla.Login(usuario, password) + "menu auditoria\nwait\n"; }

    /// <summary>
    /// Fixed per class: Colegio logs in as the colegio role and Entidad as the clinica role; the
    /// tests append their own steps to either.
    /// </summary>
    static readonly string Colegio = Login("colegio", "colegio1");
    static readonly string Entidad = Login("clinica", "clinica1");
    /// <summary>
    /// The wait lets the search's results arrive before the following show or click.
    /// </summary>
    const string Buscar = "click Auditoria.btnBuscar_click\nwait\n";

    [Fact]
    public void FilteredSearchPagesThroughTheOrders()
    {
        // One date is typed without slashes and the other with them, and both are accepted. The
        // second search changes estado and picks an obra social twice, so only the last pick
        // (ospe) should filter.
        string output = Pantalla.Run(Colegio + "type Auditoria.uiddEntidad sur\nwait\npress Auditoria.uiddEntidad/ScrollView/Viewport/Content/#0\n"
            + "type Auditoria.txtFechaDesde 01112026\ntype Auditoria.txtFechaHasta 31/12/2026\n" + Buscar + "show Auditoria.pnlContainer\nclick Auditoria.btnSiguiente_click\nwait\nshow Auditoria.pnlActual\n"
            + "click Auditoria.btnAtras_click\nwait\nclick Auditoria.btnSiguiente_click\nwait\npick Auditoria.cboEstado 5\ntype Auditoria.uiddObraSocial OSDE\nwait\npress Auditoria.uiddObraSocial/ScrollView/Viewport/Content/#0\ntype Auditoria.uiddObraSocial ospe\nwait\npress Auditoria.uiddObraSocial/ScrollView/Viewport/Content/#0\n" + Buscar + "show Auditoria.pnlContainer");
        string[] shows = Pantalla.Shows(output);
        // Thirteen orders match the first search: ten fill the first page and three the second,
        // which reports page 2.
        Assert.Equal(10, Pantalla.Count(shows[1], "row(Clone)"));
        Assert.Contains("FechaHora \"03/11/26 09:15\"\n    NroAutorizacion \"100001\"\n    MedicoEfector \"Perez, Juan\"\n    ObraSocial \"OSDE\"\n    Estado \"AUDITADA\" (#00AA50)", shows[1]);
        Assert.Contains("Estado \"REVISAR OBSERVACIONES\" (red)", shows[1]);
        Assert.Equal(3, Pantalla.Count(shows[2], "row(Clone)"));
        Assert.Contains("txtPaginaActual [2]", shows[2]);
        Assert.DoesNotContain("100014", output);
        // Option 5 with the ospe obra social narrows the list to exactly these three, in this
        // order.
        Assert.Equal(new[] { "100002", "100004", "100012" }, System.Text.RegularExpressions.Regex.Matches(shows[3], "NroAutorizacion \"(\\d+)\"").Cast<System.Text.RegularExpressions.Match>().Select(m => m.Groups[1].Value));
    }

    [Fact]
    public void OpeningAnOrderShowsItsDataHistoryAndScannedImages()
    {
        // Pressing Edit on the first row opens the order in VisualizarOrden. The script then walks
        // its info, back side, zoom, history and print views, and goes through IngresoOrden3 back
        // to the auditoria screen.
        string output = Pantalla.Run(Colegio + "type Auditoria.txtNroOrdenDesde 100006\ntype Auditoria.txtNroOrdenHasta 100006\n" + Buscar
            + "press Auditoria.pnlContainer/#0/FilaSelected/Edit\nwait\nclick VisualizarOrden.btnInfo\nshow VisualizarOrden.pnlActual\n"
            + "click VisualizarOrden.btnDorso\nclick VisualizarOrden.btnZoomMas\nclick VisualizarOrden.btnHistoria\nshow VisualizarOrden.pnlActual\nclick VisualizarOrden.btnImprimir\n"
            + "click VisualizarOrden.btnReimprimirOriginal\nshow MainScreen/MainArea\nclick IngresoOrden3.NuevaOrden_click\nclick VisualizarOrden.btnBack\nshow MainScreen/MainArea");
        string[] shows = Pantalla.Shows(output);
        foreach (var expected in new[] { "_imageFrente image 400x250", "txtAfiliado1 \"Garcia, Ana\"", "txtMedico2 \"12345     CLINICA MEDICA\"", "txtEntidad2 \"30-70000001-5\"",
            "txtNroOrden [100006]", "Codigo \"170101\"", "cboDocumentos {*Documento 1}", "cboEstado {*PENDIENTE CON IMAGEN | AUDITADA | REVISAR OBSERVACIONES}" })
            Assert.Contains(expected, shows[1]);
        Assert.Contains("_imageDorso image 300x200", shows[2]);
        // A single btnZoomMas click yields 125 percent.
        Assert.Contains("txtZoom \"125%\"", shows[2]);
        Assert.Contains("FechaHora \"20/11/26 08:00\"\n        Descripcion \"CLINICA DEL SUR\"\n        Estado \"PENDIENTE CON IMAGEN\"", shows[2]);
        // After both print and reprint the spool folder holds exactly one png.
        Assert.Single(Directory.GetFiles(Path.Combine(Pantalla.Folder, "spool"), "*.png"));
        Assert.Contains("btnNuevaOrden \"Salir\"", shows[3]);
        // While IngresoOrden3 is shown the order viewer is gone, and after btnBack the auditoria
        // screen returns with no mnuDisabled line.
        Assert.Null(Pantalla.Line(shows[3], "VisualizarOrden"));
        Assert.NotNull(Pantalla.Line(shows[4], "Auditoria"));
        Assert.Null(Pantalla.Line(shows[4], "mnuDisabled"));
    }

    [Fact]
    public void ScannedImagesThatCannotBeFetchedShowTheNoImagePictureAndNoDocumentPrintsNothing()
    {
        // Order 100011 has images that cannot be fetched, and order 100005 is used to print with
        // no document; both must run without a printed exception.
        string output = Pantalla.Run(Colegio + "type Auditoria.txtNroOrdenDesde 100011\ntype Auditoria.txtNroOrdenHasta 100011\n" + Buscar
            + "click Auditoria.btnSeleccionarOrden_click 0\nwait\nshow VisualizarOrden._content\nclick VisualizarOrden.btnDorso\nshow VisualizarOrden._content\nclick VisualizarOrden.btnBack\n"
            + "type Auditoria.txtNroOrdenDesde 100005\ntype Auditoria.txtNroOrdenHasta 100005\n" + Buscar + "click Auditoria.btnSeleccionarOrden_click 0\nwait\nclick VisualizarOrden.btnImprimir");
        string[] shows = Pantalla.Shows(output);
        Assert.Contains("_imageFrente image 100x100", shows[1]);
        Assert.Contains("_imageDorso image 100x100", shows[2]);
        Assert.DoesNotContain("exception:", output);
    }

    [Fact]
    public void SavingAnEstadoRecordsItsAuditoriaRow()
    {
        // Trace: the colegio, filter 2 offers {*PENDIENTE SIN IMAGEN | AUDITADA | REVISAR
        // OBSERVACIONES}. Picking index 1 chooses AUDITADA, which the save sends as idEstado 3 and
        // the list then shows in #00AA50.
        string output = Pantalla.Run(Colegio + "pick Auditoria.cboEstado 2\n" + Buscar + "click Auditoria.btnSeleccionarOrden_click 0\nwait\npick VisualizarOrden.cboEstado 1\nclick VisualizarOrden.btnGrabar\nwait\n"
            + "show Auditoria.pnlContainer/#0\nclick Auditoria.btnSeleccionarOrden_click 0\nwait\nclick VisualizarOrden.btnHistoria\nshow VisualizarOrden.pnlHistoria");
        string[] shows = Pantalla.Shows(output);
        Assert.Contains("\"idEstado\":3", output);
        Assert.Contains("Estado \"AUDITADA\" (#00AA50)", shows[1]);
        Assert.Contains("Descripcion \"COLEGIO MEDICO\"\n      Estado \"AUDITADA\"", shows[2]);
    }

    /// <summary>filtro: the search's estado option (1 rechazos, 2 pendiente sin imagen, 5 auditada).</summary>
    [Theory]
    [InlineData("colegio", "colegio1", 2, "{*PENDIENTE SIN IMAGEN | AUDITADA | REVISAR OBSERVACIONES}")]
    [InlineData("colegio", "colegio1", 5, "{PENDIENTE SIN IMAGEN | PENDIENTE CON IMAGEN | *AUDITADA | RECHAZADA | REVISAR OBSERVACIONES}")]
    [InlineData("clinica", "clinica1", 2, "{*PENDIENTE SIN IMAGEN | ANULADA}")]
    [InlineData("medico", "medico1", 2, "{*PENDIENTE SIN IMAGEN}")]
    [InlineData("medico", "medico1", 5, "{*AUDITADA}")]
    [InlineData("medico", "medico1", 1, "{*ANULADA}")]
    public void EstadosEachRoleMayChoose(string usuario, string password, int filtro, string options)
    {
        // Saving without changing the estado still posts to /Auditoria/Add for every role and
        // filter listed.
        string output = Pantalla.Run(Login(usuario, password) + "pick Auditoria.cboEstado " + filtro + "\n" + Buscar
            + "click Auditoria.btnSeleccionarOrden_click 0\nwait\nshow VisualizarOrden.cboEstado\nclick VisualizarOrden.btnGrabar\nwait");
        Assert.Contains("cboEstado " + options, output);
        Assert.Contains("/Auditoria/Add", output);
        Assert.DoesNotContain("exception:", output);
    }

    [Fact]
    public void RevisarObservacionesKeepsTheText()
    {
        // Index 2 selects REVISAR OBSERVACIONES; searching again with option 7 finds the two
        // orders, and reopening the first still shows the typed text.
        string output = Pantalla.Run(Colegio + "pick Auditoria.cboEstado 2\n" + Buscar + "click Auditoria.btnSeleccionarOrden_click 0\nwait\npick VisualizarOrden.cboEstado 2\n"
            + "type VisualizarOrden.pnlActual/txtObservaciones Falta el sello\nclick VisualizarOrden.btnGrabar\nwait\npick Auditoria.cboEstado 7\n" + Buscar
            + "show Auditoria.pnlContainer\nclick Auditoria.btnSeleccionarOrden_click 0\nwait\nshow VisualizarOrden.pnlActual");
        string[] shows = Pantalla.Shows(output);
        Assert.Equal(new[] { "100005", "100009" }, System.Text.RegularExpressions.Regex.Matches(shows[1], "NroAutorizacion \"(\\d+)\"").Cast<System.Text.RegularExpressions.Match>().Select(m => m.Groups[1].Value));
        Assert.Contains("txtObservaciones [Falta el sello]", shows[2]);
        Assert.Contains("*REVISAR OBSERVACIONES}", shows[2]);
    }

    [Fact]
    public void TheExportadaMarkIsNeitherSetNorTakenBackByHand()
    {
        // Row 1 is not exported and row 0 is. Toggling either checkbox by hand changes nothing,
        // and saving row 0 still sends exportada true.
        string output = Pantalla.Run(Colegio + "pick Auditoria.cboEstado 5\n" + Buscar + "click Auditoria.btnSeleccionarOrden_click 1\nwait\ntoggle VisualizarOrden.chkExportacion on\nshow VisualizarOrden.chkExportacion\n"
            + "click VisualizarOrden.btnBack\nclick Auditoria.btnSeleccionarOrden_click 0\nwait\nshow VisualizarOrden.chkExportacion\ntoggle VisualizarOrden.chkExportacion off\nshow VisualizarOrden.chkExportacion\nclick VisualizarOrden.btnGrabar\nwait\n"
            + "click Auditoria.btnSeleccionarOrden_click 0\nwait\nshow VisualizarOrden.chkExportacion");
        string[] shows = Pantalla.Shows(output);
        Assert.Contains("chkExportacion [ ]", shows[1]);
        Assert.Contains("chkExportacion [x]", shows[2]);
        Assert.Contains("chkExportacion [x]", shows[3]);
        Assert.Contains("\"exportada\":true", output);
        Assert.Contains("chkExportacion [x]", shows[4]);
    }

    [Fact]
    public void EntidadAnnulsAPendingOrderAndABadDateSearchesNothing()
    {
        // For the clinica role index 1 is ANULADA. The impossible date 32132026 turns the
        // FechaHasta label red, and no second /Ordenes request goes out, so the count stays 1.
        string output = Pantalla.Run(Entidad + "pick Auditoria.cboEstado 2\n" + Buscar + "click Auditoria.btnSeleccionarOrden_click 0\nwait\npick VisualizarOrden.cboEstado 1\nclick VisualizarOrden.btnGrabar\nwait\n"
            + "show Auditoria.pnlContainer/#0\ntype Auditoria.txtFechaHasta 32132026\nclick Auditoria.btnBuscar_click\nshow Auditoria.pnlActual");
        string[] shows = Pantalla.Shows(output);
        Assert.Contains("Estado \"ANULADA\" (red)", shows[1]);
        Assert.Contains("lblFechaHasta \"FechaHasta\" (red)", shows[2]);
        Assert.Contains("uiddEntidad\n    InputField [Clinica del Sur] (not interactable)", shows[2]);
        Assert.Equal(1, Pantalla.Count(output, "/Ordenes\n"));
    }

    [Fact]
    public void ColegioAfterAnEntidadsLogoutSearchesEveryEntidad()
    {
        // After an entidad logs out, the colegio search must send idEntidad -1 and leave the
        // entidad field empty rather than keep the previous one.
        string output = Pantalla.Run(Entidad + "menu logout\n" + Colegio + Buscar + "show Auditoria.uiddEntidad");
        Assert.Contains("\"idEntidad\":-1", output);
        Assert.DoesNotContain("\"idEntidad\":1,", output);
        Assert.Contains("uiddEntidad\n  InputField []\n", Pantalla.Shows(output).Last());
    }
}
