/*
 * Checks the two exports and the printer example by running scripted sessions and reading the
 * files they leave in the run folder. The billing export (ExportacionNew) writes fixed-width lines
 * to a file named PREAMB0037. followed by the day as ddMMyy. After that export a new search finds
 * no pending order. The CSV export (Exportacion) writes a header and one row per order. Each file
 * name is read back from the final panel's message, after "El nombre es: ".
 */
using System;
using System.IO;
using System.Linq;
using Xunit;

public class ExportacionTests
{

    /// <summary>
    /// Every billing test starts logged in as colegio on the exportacion screen.
    /// </summary>
    static readonly string Colegio = Pantalla.Login("colegio", "colegio1") + "menu exportacion\nwait\n";
    const string Buscar = "click ExportacionNew.btnBuscar_click\nwait\n";

    static string Desktop(string name) { return Path.Combine(Pantalla.Folder, "Desktop", "\\" + name); }

    [Fact]
    public void BillingExportWritesOneLinePerOrderAndPrestacionAndMarksThemExported()
    {
        // Search, export, then search and export again: the second search shows zero, and the file
        // must come out unchanged.
        string output = Pantalla.Run(Colegio + Buscar + "show ExportacionNew.pnlDatosExportacion\nclick ExportacionNew.btnExportar_click\nwait\nshow ExportacionNew.pnlFinal\n"
            + "click ExportacionNew.btnCancelarExportacion_click\nwait\n" + Buscar + "show ExportacionNew.pnlActual\nclick ExportacionNew.btnExportar_click\nwait");
        string[] shows = Pantalla.Shows(output);
        Assert.Contains("lblObraSocial \"OSDE\"\n      lblCantidad \"2\"\n    prefabResumen(Clone)\n      lblObraSocial \"OSPE\"\n      lblCantidad \"3\"", shows[1]);
        Assert.Contains("txtCantidad \"5\"", shows[1]);
        Assert.Contains("txtUsuario \"Colegio Medico\"", shows[1]);
        string name = "PREAMB0037." + DateTime.Now.ToString("ddMMyy");
        Assert.Contains("mensajeArchivo \"Localice el archivo exportado en el escritorio de su PC. El nombre es: " + name + "\"", shows[2]);
        string[] lines = File.ReadAllLines(Desktop(name));
        // Worked count: the summary lists OSDE 2 and OSPE 3, so five orders, but the file has
        // seven lines, one per order and prestación.
        Assert.Equal(7, lines.Length);
        // Characters 8 to 17 hold the order number padded to ten digits, so 100002 reads
        // 0000100002.
        Assert.Equal(new[] { "0000100002", "0000100003", "0000100004", "0000100012", "0000100014" }, lines.Select(l => l.Substring(8, 10)).Distinct());
        Assert.Equal("F000010100001000031420102  62611100023456015510010000200000280000          N00061234567801010000100003000000000000000015510000300301112220000000000000000GarciaAna0023456", lines[3]);
        Assert.Contains("txtCantidad \"0\"", shows[3]);
        Assert.Equal(2, Pantalla.Count(shows[3], "prefabExportacion(Clone)"));
        Assert.Contains("txtObraSocial \"N/A\"\n      txtCantidad \"5\"", shows[3]);
        Assert.Equal(lines, File.ReadAllLines(Desktop(name)));
    }

    [Fact]
    public void AfiliadoFieldsLongerThanTheirColumnsAndLargeAmountsKeepToTheirColumns()
    {
        // A clinica user authorizes a new order with a 26-character surname and quantity 100, then
        // runs the CSV export. Colegio then audits order 100017 and runs the billing export.
        string output = Pantalla.Run(Pantalla.Login("clinica", "clinica1") + "menu ordenDeConsulta\nwait\ntype IngresoOrden.txtDocumentoTipoNroDocumento 30111222\nkey Return\nwait\n"
            + "type IngresoOrden.txtApellidoTipoNroDocumento Garcia de la Torre Paz, Jr\ntype IngresoOrden.txtCredencialTipoNroDocumento 612345678012345\nclick IngresoOrden.btnSiguiente_click\nwait\n"
            + "type IngresoOrden2.uiddMedicosEfectores gom\nwait\npress IngresoOrden2.uiddMedicosEfectores/ScrollView/Viewport/Content/#0\n"
            + "click IngresoOrden2.btnAddPrestacion_click\ntype IngresoOrden2.txtCodigoPrestacion 420101\nclick IngresoOrden2.btnBuscarPrestacion_click\nwait\nclick IngresoOrden2.btnSeleccionarPrestacion_click 0\n"
            + "type IngresoOrden2.pnlContainerPrestaciones/#0/Cantidad 100\nclick IngresoOrden2.btnAutorizar_click\nwait\nclick Exportacion.EnterForm\nwait\npick Exportacion.cboEstado 2\nclick Exportacion.btnBuscar_click\nwait\nshow Exportacion.pnlFin\n"
            + "menu logout\n" + Pantalla.Login("colegio", "colegio1") + "menu auditoria\nwait\ntype Auditoria.txtNroOrdenDesde 100017\ntype Auditoria.txtNroOrdenHasta 100017\nclick Auditoria.btnBuscar_click\nwait\n"
            + "click Auditoria.btnSeleccionarOrden_click 0\nwait\npick VisualizarOrden.cboEstado 1\nclick VisualizarOrden.btnGrabar\nwait\nmenu exportacion\nwait\n" + Buscar + "click ExportacionNew.btnExportar_click\nwait");
        string csv = Pantalla.Shows(output)[1];
        // The name starts 14 characters after "El nombre es: ", the length of that marker, and
        // ends at the next quote.
        csv = csv.Substring(csv.IndexOf("El nombre es: ") + 14).Split('"')[0];
        // The surname holds a comma, so the CSV row quotes that field.
        Assert.Equal("20261117,083000,30-70000001-5,Clinica del Sur,\"Garcia de la Torre Paz, Jr\",Ana,DNI,30111222,OSDE,OSDE 210,100005,0155100005,Gomez,Maria,23456,Perez,Juan,12345,PENDIENTE SIN IMAGEN",
            File.ReadAllLines(Desktop(csv))[1]);
        string[] lines = File.ReadAllLines(Desktop("PREAMB0037." + DateTime.Now.ToString("ddMMyy")));
        // All lines share one length, however long the source fields were.
        Assert.Single(lines.Select(l => l.Length).Distinct());
        // The 26-character "Garcia de la Torre Paz, Jr" is cut to the 25 characters that fit its
        // column.
        Assert.EndsWith("0030111222Garcia de la Torre Paz, J0023456", lines[3]);
        Assert.Contains("N6123456780123450000010000", lines[3]);
        Assert.Contains("10000010000000          N", lines.Last());
    }

    [Fact]
    public void CsvExportWritesTheHeaderAndOneLinePerOrder()
    {
        // As clinica, the entidad combo is locked on Clinica del Sur.
        string output = Pantalla.Run(Pantalla.Login("clinica", "clinica1") + "click Exportacion.EnterForm\nwait\nshow Exportacion.pnlActual\npick Exportacion.cboEstado 2\nclick Exportacion.btnBuscar_click\nwait\nshow Exportacion.pnlFin");
        string[] shows = Pantalla.Shows(output);
        Assert.Contains("cboMedico {*TODOS | Perez, Juan | Gomez, Maria}", shows[1]);
        Assert.Contains("cboEntidad {TODAS | *Clinica del Sur | Sanatorio Norte} (not interactable)", shows[1]);
        string name = shows[2].Substring(shows[2].IndexOf("El nombre es: ") + 14).Split('"')[0];
        Assert.Matches("^Ordenes\\d{4}-\\d{4}-\\d{4}\\.csv$", name);
        string[] lines = File.ReadAllLines(Desktop(name));
        Assert.StartsWith("Fecha,Hora,CUIT Prestador,Prestador,Apellido Afiliado", lines[0]);
        // Field 10 (zero-based) is the authorization number; there is one row per pending order.
        Assert.Equal(new[] { "100005", "100010", "100013" }, lines.Skip(1).Select(l => l.Split(',')[10]));
        Assert.Equal("20261203,093000,30-70000001-5,Clinica del Sur,Fernandez,Luis,DNI,28999888,OSPE,OSPE PLATA,100010,0010100010,Gomez,Maria,23456,Perez,Juan,12345,PENDIENTE SIN IMAGEN", lines[2]);
    }

    [Fact]
    public void PrinterExamplePrintsItsTextureAndTheTypedFile()
    {
        // A file from the stubs tree serves as the path to print.
        string file = Path.Combine(Pantalla.Root, "stubs", "Rio4WCF", "Imagenes", "frente1.tif");
        string output = Pantalla.Run("click LCExampleScript.printSmileButton\ntype LCExampleScript.inputField " + file + "\nclick LCExampleScript.printByPathButton");
        string[] spooled = Directory.GetFiles(Path.Combine(Pantalla.Folder, "spool")).OrderBy(f => f).ToArray();
        Assert.Equal(2, spooled.Length);
        // A spooled png must begin with the standard PNG signature; the tif must be a
        // byte-for-byte copy.
        Assert.Equal(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G' }, File.ReadAllBytes(spooled.First(f => f.EndsWith(".png"))).Take(4));
        Assert.Equal(File.ReadAllBytes(file), File.ReadAllBytes(spooled.First(f => f.EndsWith(".tif"))));
        Assert.Contains("print: " + file, output);
    }

    [Theory]
    [InlineData("type ExportacionNew.uiddEntidad norte\nwait\npress ExportacionNew.uiddEntidad/ScrollView/Viewport/Content/#0\n", "OSDE=1")]
    [InlineData("type ExportacionNew.uiddMedico gom\nwait\npress ExportacionNew.uiddMedico/ScrollView/Viewport/Content/#0\n", "OSDE=1 OSPE=1")]
    [InlineData("type ExportacionNew.uiddObraSocial ospe\nwait\npress ExportacionNew.uiddObraSocial/ScrollView/Viewport/Content/#0\n", "OSPE=3")]
    [InlineData("type ExportacionNew.txtNroOrdenDesde 100003\ntype ExportacionNew.txtNroOrdenHasta 100004\n", "OSDE=1 OSPE=1")]
    [InlineData("type ExportacionNew.txtFechaDesde 01122026\n", "OSPE=1")]
    public void ExportFilters(string filter, string resumen)
    {
        string output = Pantalla.Run(Colegio + filter + Buscar + "show ExportacionNew.pnlContainerResumen");
        // Each match pairs an obra social with its count on the following line, joined as
        // name=count; without filters the summary would read OSDE=2 OSPE=3.
        var rows = System.Text.RegularExpressions.Regex.Matches(Pantalla.Shows(output).Last(), "lblObraSocial \"(\\w+)\"\n\\s+lblCantidad \"(\\d+)\"");
        Assert.Equal(resumen, string.Join(" ", rows.Cast<System.Text.RegularExpressions.Match>().Select(m => m.Groups[1].Value + "=" + m.Groups[2].Value)));
    }

    [Fact]
    public void BadDateRefusesTheExportSearch()
    {
        // A dash-separated date is refused: no summary request is made and no export data panel
        // appears.
        string output = Pantalla.Run(Colegio + "type ExportacionNew.txtFechaHasta 2026-12-01\n" + Buscar + "show ExportacionNew.pnlActual");
        Assert.Contains("lblFechaHasta \"FechaHasta\" (red)", output);
        Assert.DoesNotContain("OrdenesExportResumen", output);
        Assert.Null(Pantalla.Line(Pantalla.Shows(output).Last(), "pnlDatosExportacion"));
    }
}
