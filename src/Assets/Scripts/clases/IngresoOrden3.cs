/*
 * Shows an approved order on a panel and hands it to external print programs. A caller stores the
 * order with setOrden before EnterForm, which fills the labels, decodes the barcode image, groups
 * the items by service code into at most nine rows and then shows this panel in place of the
 * caller. Each print button starts a coroutine that writes the order to orden.print, one value per
 * line, in the folder above Application.dataPath. It then runs a console executable from that same
 * folder. The _printed and _isReprint flags decide whether the new-order button returns to the
 * caller, asks for confirmation or restarts order entry.
 */
using Newtonsoft.Json;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Implements IClearMemory so clearMemory can drop the stored order; after that, setOrden must run
/// again before EnterForm or any printing, because they all read _ordenResult.
/// </summary>
public class IngresoOrden3 : MonoBehaviour, IClearMemory
{
    /* Ingreso de autorizacion OK - Ingreso de orden
     * 
     * pnlActual - este panel (siempre)
     * pnlCaller - desde donde viene (desde reimpresion)
     * mnuDisabled - deshabilita los botones del menu
     */

    private ordenResult _ordenResult;
    /// <summary>
    /// Set by either print button and cleared by each EnterForm; runProcess also clears it when
    /// launching the print program throws. While it is false, NuevaOrden_click shows the
    /// confirmation panel instead of leaving.
    /// </summary>
    private bool _printed;

    // campos del panel
    public UnityEngine.UI.Text FechaHora;
    public UnityEngine.UI.Text Entidad;
    public UnityEngine.UI.Text Afiliado;
    public UnityEngine.UI.Text ObraSocial;
    public UnityEngine.UI.Text Credencial;
    public UnityEngine.UI.Text NumeroDocumento;
    public UnityEngine.UI.Text IVA;
    public UnityEngine.UI.Text MedicoPrescriptor;
    public UnityEngine.UI.Text MedicoEfector;
    public UnityEngine.UI.Text NroPreautorizacion;
    public UnityEngine.UI.Text NroAutorizacionObraSocial;
    public UnityEngine.UI.Text NroAutorizacionMeldemex;
    /// <summary>
    /// This is the label of the exit button, not the button itself; EnterForm sets it to Salir for
    /// a reprint and to Nueva Orden otherwise.
    /// </summary>
    public UnityEngine.UI.Text btnNuevaOrden;
    public UnityEngine.UI.RawImage codigoBarras;
    public UnityEngine.UI.RawImage codigoBarrasImpresion;
    public UnityEngine.UI.Text NroAutorizacionRio4Impresion;

    /// <summary>
    /// Nine-slot row labels; EnterForm clears and fills indexes 0 to 8 only, so each of these three
    /// arrays needs at least nine elements.
    /// </summary>
    public UnityEngine.UI.Text[] prestaciones;
    public UnityEngine.UI.Text[] cantidades;
    public UnityEngine.UI.Text[] aranceles;
    public UnityEngine.UI.Text CantidadTotal;
    public UnityEngine.UI.Text ArancelTotal;


    // paneles asociados
    public UnityEngine.GameObject pnlActual;
    /// <summary>
    /// Hidden when this panel opens; shown again only when a reprint is closed.
    /// </summary>
    public UnityEngine.GameObject pnlCaller;
    public UnityEngine.GameObject mnuDisabled;
    /// <summary>
    /// Order entry form that newOrder reopens once a non-reprint order is finished.
    /// </summary>
    public IngresoOrden ingresoOrden;

    public UnityEngine.GameObject pnlMenu;
    public UnityEngine.GameObject pnlButtons;
    public UnityEngine.GameObject pnlCodigo;
    /// <summary>
    /// Confirmation panel shown when leaving an order that has not been printed; its buttons call
    /// btnNuevaAtencion or btnSalirAtencion.
    /// </summary>
    public UnityEngine.GameObject pnlAtencion;

    private bool _isReprint;

    /// <summary>
    /// Fills every label from the stored order and swaps panels. setOrden must have stored an order
    /// first, since _ordenResult and its afiliado, entidad and medicoEfector members are
    /// dereferenced directly.
    /// </summary>
    public void EnterForm(bool isReprint)
    {
        _isReprint = isReprint;
        // A freshly shown order counts as unprinted, even when it is reopened for a reprint.
        _printed = false;

        // Activates the overlay that disables the menu buttons while this panel is open; both exit
        // paths, the reprint exit and newOrder, deactivate it again.
        mnuDisabled.SetActive(true);

        // cargo los campos de la orden
        string l_fecha = _ordenResult.fecha;
        string l_hora = _ordenResult.hora;
        // fecha is read as eight characters with the year in positions 0-3, the month in 4-5 and
        // the day in 6-7, and it is shown as day/month/year. hora keeps only its first four
        // characters, so 1405 shows as 14:05. Shorter strings make Substring throw.
        l_fecha = l_fecha.Substring(6, 2) + '/' + l_fecha.Substring(4, 2) + '/' + l_fecha.Substring(0, 4);
        l_hora = l_hora.Substring(0, 2) + ':' + l_hora.Substring(2, 2);

        FechaHora.text = l_fecha + " " + l_hora;
        Entidad.text = _ordenResult.entidad.razonSocial;
        Afiliado.text = _ordenResult.afiliado.apellido + ", " + _ordenResult.afiliado.nombre;
        ObraSocial.text = _ordenResult.afiliado.obraSocial.nombre.Trim() + " - " + _ordenResult.afiliado.planObraSocial.nombrePlan.Trim();
        // Joins credential, order number and csc with pipes, and a null or empty part becomes 0.
        // For example, credencial 123, a null nroOrden and csc 7 give 123|0|7. saveOrder builds
        // the same string for the printed file.
        Credencial.text = string.Format(
            "{0}|{1}|{2}",
            _ordenResult.afiliado.credencial,
            string.IsNullOrEmpty(_ordenResult.afiliado.nroOrden) ? "0" : _ordenResult.afiliado.nroOrden,
            string.IsNullOrEmpty(_ordenResult.afiliado.csc) ? "0" : _ordenResult.afiliado.csc);
        NumeroDocumento.text = _ordenResult.afiliado.tipoDocumento.descripcionTipoDocumento.Trim() + " " + _ordenResult.afiliado.numeroDocumento;

        // A missing prescriber, or one whose id is -1, shows NO APLICA; the printed file uses N/A
        // for the same case.
        if (_ordenResult.medicoPrescriptor != null && _ordenResult.medicoPrescriptor.id != -1)
        {
            MedicoPrescriptor.text = "(" + _ordenResult.medicoPrescriptor.numeroMatricula + ") " +
                                    _ordenResult.medicoPrescriptor.apellido + ", " + _ordenResult.medicoPrescriptor.nombre;
        }
        else
        {
            MedicoPrescriptor.text = "NO APLICA";
        }
        
        MedicoEfector.text = "(" + _ordenResult.medicoEfector.numeroMatricula +") " +
                    _ordenResult.medicoEfector.apellido + ", " + _ordenResult.medicoEfector.nombre;
        NroPreautorizacion.text = _ordenResult.nroPreautorizacion;
        NroAutorizacionObraSocial.text = _ordenResult.nroAutorizacionObraSocial;
        NroAutorizacionMeldemex.text = _ordenResult.nroAutorizacionInterno;

        // The 1x1 size is only a starting point, since LoadImage resizes the texture to the
        // decoded image. codigoBarras must be valid base64, or FromBase64String throws and the
        // remaining labels are not filled.
        Texture2D textura = new Texture2D(1, 1);
        byte[] binario = Convert.FromBase64String(_ordenResult.codigoBarras);
        ImageConversion.LoadImage(textura, binario);
        codigoBarras.texture = textura; 

        int totalCantidad = 0;
        float totalArancel = 0;

        // Blanks all nine rows so that values from a previous order do not remain when this order
        // has fewer distinct services.
        for (int i = 0; i < 9; i++)
        {
            prestaciones[i].text = "";
            cantidades[i].text = "";
            aranceles[i].text = "";
        }

        // armar agrupado por codigo
        Dictionary<string, int> dic = new Dictionary<string, int>();
        for (int i = 0; i < _ordenResult.ordenDetail.Count; i++)
        {
            if (!dic.ContainsKey(_ordenResult.ordenDetail[i].prestacion.codigoPrestacion))
            {
                dic.Add(_ordenResult.ordenDetail[i].prestacion.codigoPrestacion, 1);
            }
            else
            {
                dic[_ordenResult.ordenDetail[i].prestacion.codigoPrestacion]++;
            }
        }

        // Builds one row per distinct code in order of first appearance, up to nine codes. Each
        // row shows the item count from dic and the arancel of the first item with that code. For
        // example, items A, B, A give row A with 2 and row B with 1.
        List<string> lista = new List<string>();
        int index = -1;
        for (int i = 0; i < _ordenResult.ordenDetail.Count; i++)
        {
            if (!lista.Contains(_ordenResult.ordenDetail[i].prestacion.codigoPrestacion) && lista.Count < 9)
            {
                lista.Add(_ordenResult.ordenDetail[i].prestacion.codigoPrestacion);
                index++;
                // Appending ten spaces and then taking Substring(0, 10) pads short codes and cuts
                // long ones, so descriptions line up: code 123 becomes 123 followed by seven
                // spaces.
                prestaciones[index].text = (_ordenResult.ordenDetail[i].prestacion.codigoPrestacion + "          ").Substring(0, 10) + " " + _ordenResult.ordenDetail[i].prestacion.descripcionPrestacion;
                cantidades[index].text = dic[_ordenResult.ordenDetail[i].prestacion.codigoPrestacion].ToString();
                aranceles[index].text = _ordenResult.ordenDetail[i].arancel.ToString("0.00");
            }
            // The totals cover every item, including repeated codes and codes beyond the ninth
            // row. For that reason the total can differ from the sum of the amounts shown in the
            // rows.
            totalCantidad += _ordenResult.ordenDetail[i].cantidad;
            totalArancel += _ordenResult.ordenDetail[i].arancel;

            if (lista.Count > 9)
            {
                break;
            }
        }

        CantidadTotal.text = totalCantidad.ToString();
        ArancelTotal.text = totalArancel.ToString("0.00");

        // Only 'S' shows GRAVADO; any other character shows EXENTO.
        if (_ordenResult.gravada == 'S')
        {
            IVA.text = "GRAVADO";
        }
        else
        {
            IVA.text = "EXENTO";
        }

        // cambiar el texto del boton segun lo que corresponda
        if (isReprint)
        {
            btnNuevaOrden.text = "Salir";
        }
        else
        {
            btnNuevaOrden.text = "Nueva Orden";
        }

        // The menu and caller are hidden and this panel is shown; mnuDisabled stays active until
        // an exit path turns it off.
        pnlMenu.SetActive(false);
        pnlActual.SetActive(true);
        pnlCaller.SetActive(false);
    }

    public void clearMemory()
    {
        _ordenResult = null;
    }

    public void setOrden(ordenResult ordenResult)
    {
        _ordenResult = ordenResult;
    }

    /// <summary>
    /// Marks the order printed before the coroutine runs. StartCoroutine with a string finds
    /// PrintOrder by name, so renaming that method breaks this call without a compile error.
    /// </summary>
    public void Imprimir_click()
    {
        _printed = true;

        StartCoroutine("PrintOrder");
    }

    /// <summary>
    /// Same as Imprimir_click, but it starts PrintCode by name.
    /// </summary>
    public void Imprimir_codigo()
    {
        _printed = true;

        StartCoroutine("PrintCode");
    }

    /// <summary>
    /// In reprint mode this returns straight to the calling panel with no print check. Otherwise an
    /// unprinted order first shows pnlAtencion, and only a printed order goes directly to newOrder.
    /// </summary>
    public void NuevaOrden_click()
    {
        if (_isReprint)
        {
            clearMemory();
            mnuDisabled.SetActive(false);
            pnlActual.SetActive(false);
            pnlCaller.SetActive(true);
            return;
        }

        if (!_printed)
        {
            pnlAtencion.SetActive(true);
            return;
        }
        
        newOrder();
    }

    /// <summary>
    /// Confirmation accepted: the unprinted order is abandoned and a new one starts.
    /// </summary>
    public void btnNuevaAtencion()
    {
        pnlAtencion.SetActive(false);
        newOrder();
    }

    /// <summary>
    /// Confirmation declined: only the prompt is hidden, and this order stays on screen.
    /// </summary>
    public void btnSalirAtencion()
    {
        pnlAtencion.SetActive(false);
    }

    /// <summary>
    /// Clears the stored order, re-enables the menu, hides this panel and reopens the order entry
    /// form through ingresoOrden.EnterForm.
    /// </summary>
    private void newOrder()
    { 
        clearMemory();
        mnuDisabled.SetActive(false);
        pnlActual.SetActive(false);
        pnlMenu.SetActive(true);
        ingresoOrden.EnterForm();
    }

    /// <summary>
    /// Runs cmd with the given arguments in a hidden window and blocks until the process exits, so
    /// the calling coroutine's frame waits for the print program to finish. The exit code is not
    /// inspected. Only an exception while starting or waiting is logged, and it resets _printed so
    /// that leaving asks for confirmation again.
    /// </summary>
    private void runProcess(string Arguments)
    {
        try
        {
            System.Diagnostics.Process process = new System.Diagnostics.Process
            {
                StartInfo = { WindowStyle = ProcessWindowStyle.Hidden, CreateNoWindow = true, UseShellExecute = false, FileName = "cmd", Arguments = Arguments },
                EnableRaisingEvents = true
            };
            process.Start();
            process.WaitForExit();
        }
        catch (Exception ex)
        {
            _printed = false;
            UnityEngine.Debug.Log(ex);
        } 
    }

    /// <summary>
    /// Merges items that share a service code into one item that keeps the first item's nroItem and
    /// prestacion, counts the items in cantidad and sums their arancel. For example, A at 10.00, B
    /// at 5.00 and A at 10.00 give A with 2 and 20.00, then B with 1 and 5.00. Unlike the on-screen
    /// rows, the amount here is the group's sum.
    /// </summary>
    ordenResultItemList GetOrdenDetailsAgrupadas(ordenResultItemList lista)
    {
        ordenResultItemList resultado = new ordenResultItemList();
        foreach (var item in lista)
        {
            var agrupado = resultado.FirstOrDefault(x => x.prestacion.codigoPrestacion == item.prestacion.codigoPrestacion);
            if (agrupado == null)
            {
                resultado.Add(new ordenResultItem { nroItem = item.nroItem, prestacion = item.prestacion, cantidad = 1, arancel = item.arancel });
            }
            else
            {
                agrupado.cantidad++;
                agrupado.arancel += item.arancel;
            }
        }
        return resultado;
    }

    /// <summary>
    /// Writes orden.print in the folder above Application.dataPath. It has twelve header lines,
    /// then nine codes, nine descriptions, nine quantities and nine amounts, followed by the total
    /// and the tax label. Compared with the screen, hora is appended without a colon and names are
    /// not trimmed.
    /// </summary>
    private void saveOrder()
    {
        if (File.Exists(Application.dataPath + @"\..\orden.print"))
        {
            File.Delete(Application.dataPath + @"\..\orden.print");
        }

        using (StreamWriter sw = new StreamWriter(Application.dataPath + @"\..\orden.print"))
        {
            printOrder printOrder = new printOrder();
            printOrder.fechaYHora = _ordenResult.fecha.Substring(6, 2) + "/" + _ordenResult.fecha.Substring(4, 2) + "/" + _ordenResult.fecha.Substring(0, 4) + " " + _ordenResult.hora;
            printOrder.afiliado = _ordenResult.afiliado.apellido + ", " + _ordenResult.afiliado.nombre;
            printOrder.prestador = _ordenResult.entidad.razonSocial;
            printOrder.obraSocialYPlan = _ordenResult.afiliado.obraSocial.nombre + " - " + _ordenResult.afiliado.planObraSocial.nombrePlan;
            if (_ordenResult.medicoPrescriptor != null && _ordenResult.medicoPrescriptor.id != -1)
            {
                printOrder.medicoPrescriptor = "(" + _ordenResult.medicoPrescriptor.numeroMatricula + ") " +
                                        _ordenResult.medicoPrescriptor.apellido + ", " + _ordenResult.medicoPrescriptor.nombre;
            }
            else
            {
                printOrder.medicoPrescriptor = "N/A";
            }

            printOrder.medicoEfector = "(" + _ordenResult.medicoEfector.numeroMatricula + ") " +
                       _ordenResult.medicoEfector.apellido + ", " + _ordenResult.medicoEfector.nombre;
            // The printed document type uses codigoTipoDocumento, whereas the screen shows
            // descripcionTipoDocumento.
            printOrder.nroDocumento = _ordenResult.afiliado.tipoDocumento.codigoTipoDocumento + " " + _ordenResult.afiliado.numeroDocumento;
            printOrder.nroAutorizacion = _ordenResult.nroAutorizacionInterno; // orden 
            printOrder.nroAutorizacionOS = _ordenResult.nroAutorizacionObraSocial;
            printOrder.nroPreautorizacion = _ordenResult.nroPreautorizacion;
            printOrder.codigoBarras = _ordenResult.codigoBarras;
            printOrder.credencial = string.Format(
                "{0}|{1}|{2}",
                _ordenResult.afiliado.credencial,
                string.IsNullOrEmpty(_ordenResult.afiliado.nroOrden) ? "0" : _ordenResult.afiliado.nroOrden,
                string.IsNullOrEmpty(_ordenResult.afiliado.csc) ? "0" : _ordenResult.afiliado.csc);

            double total = 0;
            // Printing uses the grouped items. Each slot gets the group's item count and summed
            // amount, and total adds every group, including groups after the ninth, which the
            // switch's default case skips.
            ordenResultItemList l_ordenDetail = GetOrdenDetailsAgrupadas(_ordenResult.ordenDetail);

            for (int i = 0; i < l_ordenDetail.Count; i++)
            {
                total += l_ordenDetail[i].arancel;

                switch (i)
                {
                    case 0:
                        printOrder.codigoPrestacion1 = l_ordenDetail[i].prestacion.codigoPrestacion;
                        printOrder.descripcionPrestacion1 = l_ordenDetail[i].prestacion.descripcionPrestacion;
                        // Quantities are formatted to at least two digits, so 3 becomes 03, and
                        // amounts to two decimals, so 12.5 becomes 12.50.
                        printOrder.cantidadPrestacion1 = l_ordenDetail[i].cantidad.ToString("00");
                        printOrder.arancelPrestacion1 = l_ordenDetail[i].arancel.ToString("0.00");
                        break;
                    case 1:
                        printOrder.codigoPrestacion2 = l_ordenDetail[i].prestacion.codigoPrestacion;
                        printOrder.descripcionPrestacion2 = l_ordenDetail[i].prestacion.descripcionPrestacion;
                        printOrder.cantidadPrestacion2 = l_ordenDetail[i].cantidad.ToString("00");
                        printOrder.arancelPrestacion2 = l_ordenDetail[i].arancel.ToString("0.00");
                        break;
                    case 2:
                        printOrder.codigoPrestacion3 = l_ordenDetail[i].prestacion.codigoPrestacion;
                        printOrder.descripcionPrestacion3 = l_ordenDetail[i].prestacion.descripcionPrestacion;
                        printOrder.cantidadPrestacion3 = l_ordenDetail[i].cantidad.ToString("00");
                        printOrder.arancelPrestacion3 = l_ordenDetail[i].arancel.ToString("0.00");
                        break;
                    case 3:
                        printOrder.codigoPrestacion4 = l_ordenDetail[i].prestacion.codigoPrestacion;
                        printOrder.descripcionPrestacion4 = l_ordenDetail[i].prestacion.descripcionPrestacion;
                        printOrder.cantidadPrestacion4 = l_ordenDetail[i].cantidad.ToString("00");
                        printOrder.arancelPrestacion4 = l_ordenDetail[i].arancel.ToString("0.00");
                        break;
                    case 4:
                        printOrder.codigoPrestacion5 = l_ordenDetail[i].prestacion.codigoPrestacion;
                        printOrder.descripcionPrestacion5 = l_ordenDetail[i].prestacion.descripcionPrestacion;
                        printOrder.cantidadPrestacion5 = l_ordenDetail[i].cantidad.ToString("00");
                        printOrder.arancelPrestacion5 = l_ordenDetail[i].arancel.ToString("0.00");
                        break;
                    case 5:
                        printOrder.codigoPrestacion6 = l_ordenDetail[i].prestacion.codigoPrestacion;
                        printOrder.descripcionPrestacion6 = l_ordenDetail[i].prestacion.descripcionPrestacion;
                        printOrder.cantidadPrestacion6 = l_ordenDetail[i].cantidad.ToString("00");
                        printOrder.arancelPrestacion6 = l_ordenDetail[i].arancel.ToString("0.00");
                        break;
                    case 6:
                        printOrder.codigoPrestacion7 = l_ordenDetail[i].prestacion.codigoPrestacion;
                        printOrder.descripcionPrestacion7 = l_ordenDetail[i].prestacion.descripcionPrestacion;
                        printOrder.cantidadPrestacion7 = l_ordenDetail[i].cantidad.ToString("00");
                        printOrder.arancelPrestacion7 = l_ordenDetail[i].arancel.ToString("0.00");
                        break;
                    case 7:
                        printOrder.codigoPrestacion8 = l_ordenDetail[i].prestacion.codigoPrestacion;
                        printOrder.descripcionPrestacion8 = l_ordenDetail[i].prestacion.descripcionPrestacion;
                        printOrder.cantidadPrestacion8 = l_ordenDetail[i].cantidad.ToString("00");
                        printOrder.arancelPrestacion8 = l_ordenDetail[i].arancel.ToString("0.00");
                        break;
                    case 8:
                        printOrder.codigoPrestacion9 = l_ordenDetail[i].prestacion.codigoPrestacion;
                        printOrder.descripcionPrestacion9 = l_ordenDetail[i].prestacion.descripcionPrestacion;
                        printOrder.cantidadPrestacion9 = l_ordenDetail[i].cantidad.ToString("00");
                        printOrder.arancelPrestacion9 = l_ordenDetail[i].arancel.ToString("0.00");
                        break;
                    default:
                        break;
                }
                // total and gravada are assigned only when the order has at least one item; the
                // assignment in the last pass holds the full total.
                printOrder.total = total.ToString("0.00");
                if (_ordenResult.gravada == 'S')
                {
                    printOrder.gravada = "GRAVADO";
                }
                else
                {
                    printOrder.gravada = "EXENTO";
                }

            }

            // The order of these writes is the file's line layout; moving one write shifts the
            // meaning of every later line.
            sw.WriteLine(printOrder.fechaYHora);
            sw.WriteLine(printOrder.prestador);
            sw.WriteLine(printOrder.afiliado);
            sw.WriteLine(printOrder.obraSocialYPlan);
            sw.WriteLine(printOrder.medicoPrescriptor);
            sw.WriteLine(printOrder.medicoEfector);
            sw.WriteLine(printOrder.codigoBarras);
            sw.WriteLine(printOrder.nroPreautorizacion);
            sw.WriteLine(printOrder.nroAutorizacionOS);
            sw.WriteLine(printOrder.nroAutorizacion);
            sw.WriteLine(printOrder.nroDocumento);
            sw.WriteLine(printOrder.credencial);

            // Each of the four slot groups writes exactly nine lines, one per slot, whether or not
            // that slot was filled.
            sw.WriteLine(printOrder.codigoPrestacion1);
            sw.WriteLine(printOrder.codigoPrestacion2);
            sw.WriteLine(printOrder.codigoPrestacion3);
            sw.WriteLine(printOrder.codigoPrestacion4);
            sw.WriteLine(printOrder.codigoPrestacion5);
            sw.WriteLine(printOrder.codigoPrestacion6);
            sw.WriteLine(printOrder.codigoPrestacion7);
            sw.WriteLine(printOrder.codigoPrestacion8);
            sw.WriteLine(printOrder.codigoPrestacion9);

            sw.WriteLine(printOrder.descripcionPrestacion1);
            sw.WriteLine(printOrder.descripcionPrestacion2);
            sw.WriteLine(printOrder.descripcionPrestacion3);
            sw.WriteLine(printOrder.descripcionPrestacion4);
            sw.WriteLine(printOrder.descripcionPrestacion5);
            sw.WriteLine(printOrder.descripcionPrestacion6);
            sw.WriteLine(printOrder.descripcionPrestacion7);
            sw.WriteLine(printOrder.descripcionPrestacion8);
            sw.WriteLine(printOrder.descripcionPrestacion9);

            sw.WriteLine(printOrder.cantidadPrestacion1);
            sw.WriteLine(printOrder.cantidadPrestacion2);
            sw.WriteLine(printOrder.cantidadPrestacion3);
            sw.WriteLine(printOrder.cantidadPrestacion4);
            sw.WriteLine(printOrder.cantidadPrestacion5);
            sw.WriteLine(printOrder.cantidadPrestacion6);
            sw.WriteLine(printOrder.cantidadPrestacion7);
            sw.WriteLine(printOrder.cantidadPrestacion8);
            sw.WriteLine(printOrder.cantidadPrestacion9);

            sw.WriteLine(printOrder.arancelPrestacion1);
            sw.WriteLine(printOrder.arancelPrestacion2);
            sw.WriteLine(printOrder.arancelPrestacion3);
            sw.WriteLine(printOrder.arancelPrestacion4);
            sw.WriteLine(printOrder.arancelPrestacion5);
            sw.WriteLine(printOrder.arancelPrestacion6);
            sw.WriteLine(printOrder.arancelPrestacion7);
            sw.WriteLine(printOrder.arancelPrestacion8);
            sw.WriteLine(printOrder.arancelPrestacion9);

            sw.WriteLine(printOrder.total);
            sw.WriteLine(printOrder.gravada);
        }
    }

    /// <summary>
    /// Recreates SourcePath's folder tree under DestinationPath, then copies every file,
    /// overwriting files with the same name. Destination paths are built with string Replace, so
    /// every occurrence of the SourcePath text inside a path is swapped. If there are no
    /// subfolders, DestinationPath itself must already exist for File.Copy to succeed.
    /// </summary>
    private void copyDirectory(string SourcePath, string DestinationPath)
    {
        //Now Create all of the directories
        foreach (string dirPath in Directory.GetDirectories(SourcePath, "*", SearchOption.AllDirectories))
        {
            Directory.CreateDirectory(dirPath.Replace(SourcePath, DestinationPath));
        }

        //Copy all the files & Replaces any files with the same name
        foreach (string newPath in Directory.GetFiles(SourcePath, "*.*", SearchOption.AllDirectories))
        {
            File.Copy(newPath, newPath.Replace(SourcePath, DestinationPath), true);
        }
    }

    /// <summary>
    /// Yields once so the frame that handled the click can finish, then writes the file and runs
    /// printOrder.exe through cmd /c. The path is quoted so that spaces in it survive. The launch
    /// is skipped when no file exists after saveOrder.
    /// </summary>
    public System.Collections.IEnumerator PrintOrder()
    {
        yield return null;

        saveOrder();
        if (File.Exists(Application.dataPath + @"\..\orden.print"))
        {
            string cmdPrintOrder = "/c \"" + Application.dataPath + @"\..\printOrder.exe" + "\"";
            runProcess(cmdPrintOrder);
            
        }
    }

    /// <summary>
    /// Same steps as PrintOrder, but it runs printCode.exe; both write the full orden.print.
    /// </summary>
    public System.Collections.IEnumerator PrintCode()
    {
        yield return null;

        saveOrder();
        if (File.Exists(Application.dataPath + @"\..\orden.print"))
        {
            string cmdPrintCode = "/c \"" + Application.dataPath + @"\..\printCode.exe" + "\"";
            runProcess(cmdPrintCode);
        }
    }
}
