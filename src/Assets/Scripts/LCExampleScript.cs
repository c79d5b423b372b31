/*
 * Unity UI handlers that print an image through LCPrinter's Print class, either as PNG bytes
 * encoded from the assigned texture or as a file path typed into an input field.
 */
using UnityEngine;
using LCPrinter;
using UnityEngine.UI;

public class LCExampleScript : MonoBehaviour
{
    public Texture2D texture2D;
    public string printerName = "";
    public int copies = 1;
    public InputField inputField;

    public void printSmileButton()
    {
        Print.PrintTexture(texture2D.EncodeToPNG(), copies, printerName);
    }

    public void printByPathButton()
    {
        // Trim strips surrounding whitespace from the typed path before it is passed on.
        Print.PrintTextureByPath(inputField.text.Trim(), copies, printerName);
    }
}
