using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows the system message of a negative authorization. setOrden must be called before EnterForm,
/// otherwise reading mensajeSistema fails on a null result.
/// </summary>
public class IngresoOrden5 : MonoBehaviour, IClearMemory
{
    /* Ingreso de autorizacion NEGATIVA - Ingreso de orden
     * 
     * pnlActual - este panel
     * pnlCaller - de donde viene
     * mnuDisabled - deshabilita los botones del menu
     */

    private ordenResult _ordenResult;

    // campos del panel
    public UnityEngine.UI.Text lblObservacion;


    // paneles asociados
    public UnityEngine.GameObject pnlActual;
    public UnityEngine.GameObject pnlCaller;
    public UnityEngine.GameObject pnlMenu;
    public UnityEngine.GameObject mnuDisabled;
    public IngresoOrden ingresoOrden;

    public void EnterForm()
    {
        mnuDisabled.SetActive(true);

        lblObservacion.text = _ordenResult.mensajeSistema;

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


    public void NuevaOrden_click()
    {
        // Drops the stored result, so a later EnterForm on this panel needs a new setOrden first.
        clearMemory();
        mnuDisabled.SetActive(false);
        pnlActual.SetActive(false);
        pnlMenu.SetActive(true);
        ingresoOrden.EnterForm();
    }
}
