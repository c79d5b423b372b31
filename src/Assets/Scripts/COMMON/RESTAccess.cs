/*
 * Sends JSON bodies as HTTP POST requests with Unity's WWW to a base URL plus a resource path, and
 * reports the outcome through callbacks. Each request is awaited by a coroutine started on this
 * component. One overload takes parameterless callbacks and leaves the response text or error
 * message in a field shared by every such request, read through Results. The other overload hands
 * the text or error straight to its callbacks, and its error callback is optional.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

using System.Text;

/***************************************************************************************************
  @Archivo:		RESTAccess.cs

  @Descripcion: Interfaz para realizar accesos a webservices por REST
 ***************************************************************************************************/


public class RESTAccess : MonoBehaviour
{
    public string WebServiceURL = "http://localhost/Rio4WCF";

    // *****
    // POST
    // *****
    private string results;
    /// <summary>
    /// Returns the WWW at once, before the request completes. Both callbacks are invoked without a
    /// null check, so both must be supplied.
    /// </summary>
    public WWW POST(string resource, string jsonString, Action onComplete, Action onError)
    {
        string url = WebServiceURL + resource;
        UTF8Encoding encoding = new UTF8Encoding();
        Dictionary<string, string> postHeader = new Dictionary<string, string>();
        // A null body becomes "{}", so every request still carries bytes, which is what makes WWW
        // send a POST.
        jsonString = jsonString != null ? jsonString : "{}";
        postHeader.Add("Content-Type", "text/json");
        Debug.Log("ENVIADO : " + url);
        Debug.Log("PAYLOAD : " + jsonString);
        WWW www = new WWW(url, encoding.GetBytes(jsonString), postHeader);
        StartCoroutine(WaitForRequest(www, onComplete, onError));
        return www;
    }

    // *****
    // POST
    // *****
    public WWW POST(string resource, string jsonString, Action<string> onComplete, Action<string> onError = null)
    {
        // Same request building as the overload above, but results travel as callback arguments
        // instead of through the shared field.
        string url = WebServiceURL + resource;
        UTF8Encoding encoding = new UTF8Encoding();
        Dictionary<string, string> postHeader = new Dictionary<string, string>();
        jsonString = jsonString != null ? jsonString : "{}";
        postHeader.Add("Content-Type", "text/json");
        Debug.Log("ENVIADO : (" + DateTime.Now.ToString("HH:mm:ss") + ") " + url);
        Debug.Log("PAYLOAD : (" + DateTime.Now.ToString("HH:mm:ss") +") " + jsonString);
        WWW www = new WWW(url, encoding.GetBytes(jsonString), postHeader);
        StartCoroutine(WaitForRequestParam(www, onComplete, onError));
        return www;
    }

    /// <summary>
    /// Reflects only requests made through the parameterless-callback overload.
    /// </summary>
    public string Results
    {
        get { return results; }
    }

    // *****************
    // WaitForRequest
    // *****************
    private IEnumerator WaitForRequest(WWW www, Action onComplete, Action onError)
    {
        // Suspends the coroutine until the download has finished or failed.
        yield return www;

        // Ver si no fallo la request de algun error desconocido
        if (www.error == null)
        {
            // The field is set before the callback runs, so onComplete can read Results.
            results = www.text;
            Debug.Log("OK : (" + DateTime.Now.ToString("HH:mm:ss") + ") ");
            onComplete();
        }
        else
        {
            results = www.error;
            Debug.Log("ERROR :  (" + DateTime.Now.ToString("HH:mm:ss") + ") ");
            onError();
        }
    }
    private IEnumerator WaitForRequestParam(WWW www, Action<string> onComplete, Action<string> onError )
    {
        yield return www;

        // Ver si no fallo la request de algun error desconocido
        if (www.error == null)
        {
            // Procesar response y llamar al handler
            Debug.Log("OK : (" + DateTime.Now.ToString("HH:mm:ss") + ") ");
            // onComplete is called unchecked; only onError may be null.
            onComplete(www.text);

        }
        else
        {
            Debug.Log("ERROR : (" + www.error + ") ");
            if (onError != null)
            {
                onError(www.error);
            }
               

        }
    }
}
