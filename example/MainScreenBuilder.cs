// The host's part (what Unity's scene holds): builds MainScreen with every script of src/ and the objects their fields refer to.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Scripts are added to MainScreen, and Fill then gives each null public field a new child object
/// named after the field. That object goes under the script's home panel, under a parent named in
/// Parents, or is reused from shared objects or other scripts. Fields set before Fill keep their
/// values, so Build assigns the wiring it cares about first. Children, Prefabs, Menus and
/// ShownPanels add what the scripts look up by name or copy.
/// </summary>
public static class MainScreenBuilder
{
    /// <summary>The scripts of MainScreen, in the order their fields are filled.</summary>
    static readonly Type[] Scripts =
    {
        typeof(RESTAccess), typeof(Authentication), typeof(menuControl), typeof(IngresoOrden), typeof(IngresoOrden2),
        typeof(IngresoOrden3), typeof(IngresoOrden5), typeof(Auditoria), typeof(VisualizarOrden), typeof(OrdenConsulta),
        typeof(Historial), typeof(ExportacionNew), typeof(Exportacion)
    };

    /// <summary>Where a field's object goes when it is not in its script's panel: "Script.field" → "Script.parentField".</summary>
    static readonly Dictionary<string, string> Parents = new Dictionary<string, string>
    {
        ["Authentication.txtUserName"] = "Authentication.pnlMenuGeneral",
        ["IngresoOrden.txtError"] = "IngresoOrden.pnlError",
        ["IngresoOrden2.txtError"] = "IngresoOrden2.pnlError",
        ["IngresoOrden2.txtCodigoPrestacion"] = "IngresoOrden2.pnlDialogPrestaciones",
        ["IngresoOrden2.txtDescripcionPrestacion"] = "IngresoOrden2.pnlDialogPrestaciones",
        ["IngresoOrden2.pnlContainerPrestacionesDialog"] = "IngresoOrden2.pnlDialogPrestaciones",
        ["VisualizarOrden._imageFrente"] = "VisualizarOrden._content",
        ["VisualizarOrden._imageDorso"] = "VisualizarOrden._content",
        ["ExportacionNew.containerDatosExportacion"] = "ExportacionNew.pnlDatosExportacion",
        ["ExportacionNew.pnlContainerResumen"] = "ExportacionNew.pnlDatosExportacion",
        ["ExportacionNew.mensajeArchivo"] = "ExportacionNew.pnlFinal",
        ["Exportacion.mensajeArchivo"] = "Exportacion.pnlFin",
    };

    /// <summary>Children the scripts Find by name, and the rows (prefabs) they copy: "path:Type ...".</summary>
    static readonly Dictionary<string, string> Children = new Dictionary<string, string>
    {
        ["IngresoOrden.pnlIdentificacionTipoNroDocumento"] = "txtCSC:InputField lblCsc:Text",
        ["IngresoOrden.pnlIdentificacionCredencial"] = "txtCSC2:InputField lblCsc:Text",
        ["IngresoOrden2.row"] = "Descripcion:Text Precio:Text Cantidad:InputField FilaSelected/Remove:Button",
        ["IngresoOrden2.rowDialog"] = "Codigo:Text Descripcion:Text FilaSelected/Select:Button",
        ["Auditoria.pnlActual"] = "txtPaginaActual:InputField",
        ["Auditoria.row"] = "FechaHora:Text NroAutorizacion:Text MedicoEfector:Text ObraSocial:Text Estado:Text FilaSelected/Edit:Button",
        ["VisualizarOrden.pnlActual"] = "txtObservaciones:InputField cboDocumentos:Dropdown",
        ["OrdenConsulta.row"] = "Codigo:Text Descripcion:Text Precio:Text",
        ["Historial.row"] = "FechaHora:Text Descripcion:Text Estado:Text",
        ["ExportacionNew.prefabResumen"] = "lblObraSocial:Text lblCantidad:Text",
        ["ExportacionNew.prefabExportacion"] = "txtFechaHora:Text txtUsuario:Text txtDesdeFecha:Text txtHastaFecha:Text txtNroOrdenDesde:Text txtNroOrdenHasta:Text txtEstado:Text txtEntidad:Text txtMedico:Text txtObraSocial:Text txtCantidad:Text",
        ["ExportacionNew.containerDatosExportacion"] = "txtFechaHora:Text txtUsuario:Text txtDesdeFecha:Text txtHastaFecha:Text txtNroOrdenDesde:Text txtNroOrdenHasta:Text txtEstado:Text txtEntidad:Text txtMedico:Text txtObraSocial:Text txtCantidad:Text",
        ["UIDropDownSearch.dropDownOption"] = "Text:Text",
    };

    /// <summary>
    /// "Script.field" keys whose object is created without a parent rather than under the script's
    /// panel. The object still gets its child rows from Children.
    /// </summary>
    static readonly string[] Prefabs = { "IngresoOrden2.row", "IngresoOrden2.rowDialog", "Auditoria.row", "OrdenConsulta.row", "Historial.row", "ExportacionNew.prefabResumen", "ExportacionNew.prefabExportacion", "UIDropDownSearch.dropDownOption" };

    /// <summary>The options of each role's menu: "menu:option ...".</summary>
    const string Menus = "mnuFull:ordenDeConsulta,auditoria,escaneo,logout mnuAuditoria:auditoria,logout mnuColegio:auditoria,exportacion,logout";

    /// <summary>Panels shown from the start although their names say panel.</summary>
    static readonly string[] ShownPanels = { "pnlButtons", "pnlCodigo", "pnlIdentificacionCredencial", "pnlIdentificacionTipoNroDocumento" };

    /// <summary>Builds the scene (MainScreen with every script, the EventSystem) and runs its first frame; folder holds the data, persistent and Desktop folders.</summary>
    public static GameObject Build(string webServiceURL, string folder)
    {
        Player.Reset();
        // CreateDirectory keeps existing folders, so a run folder is reused, and the full paths
        // are set.
        Application.dataPath = Directory.CreateDirectory(Path.Combine(folder, "Rio4_Data")).FullName;
        Application.persistentDataPath = Directory.CreateDirectory(Path.Combine(folder, "persistent")).FullName;
        // The Desktop folder is given through XDG_DESKTOP_DIR, with a trailing slash.
        Environment.SetEnvironmentVariable("XDG_DESKTOP_DIR", Directory.CreateDirectory(Path.Combine(folder, "Desktop")).FullName + "/");

        // Set before any script is added; CommandReader.Menu selects through it.
        EventSystem.current = new GameObject("EventSystem").AddComponent<EventSystem>();
        var mainScreen = new GameObject("MainScreen");
        var mainArea = new GameObject("MainArea", mainScreen.transform);
        // All scripts live on the one MainScreen object, so GetComponent(type) below finds each
        // one.
        foreach (var type in Scripts) mainScreen.AddComponent(type);
        // A null URL leaves RESTAccess's own WebServiceURL value.
        if (webServiceURL != null) mainScreen.GetComponent<RESTAccess>().WebServiceURL = webServiceURL;

        var menuPanel = Hidden("menuPanel", mainArea);
        // Each menu spec becomes a hidden object with one Button per option, each with a "Light"
        // Image child. "mnuColegio:auditoria,exportacion,logout" gives mnuColegio with three
        // buttons.
        foreach (var menuSpec in Menus.Split(' '))
        {
            var menuObject = Hidden(menuSpec.Split(':')[0], menuPanel);
            foreach (var option in menuSpec.Split(':')[1].Split(','))
            {
                var button = new GameObject(option, menuObject.transform);
                button.AddComponent<Button>();
                new GameObject("Light", button.transform).AddComponent<Image>();
            }
        }
        var inicio = Hidden("Inicio", mainArea);
        inicio.AddComponent<pnlCallerInitialization>();
        // Field names that Fill resolves to these objects instead of creating new ones. Several
        // names share an object: pnlMenu and pnlMenuGeneral are both menuPanel.
        var shared = new Dictionary<string, GameObject>
        {
            ["pnlCaller"] = inicio, ["pnlMenu"] = menuPanel, ["pnlMenuGeneral"] = menuPanel,
            ["mnuDisabled"] = Hidden("mnuDisabled", mainArea), ["pnlSombra"] = Hidden("pnlSombra", mainArea),
        };
        // More aliases: pnlMenuDisabled and pnlDisableMenu reuse mnuDisabled, and pnlShadow reuses
        // pnlSombra.
        shared["pnlMenuDisabled"] = shared["pnlDisableMenu"] = shared["mnuDisabled"];
        shared["pnlShadow"] = shared["pnlSombra"];

        var auth = mainScreen.GetComponent<Authentication>();
        var login = new GameObject("Login", mainArea.transform);
        var loginPanel = new GameObject("Panel", login.transform);
        loginPanel.AddComponent<Animator>();
        // Authentication's pnlActual is the Login object, but its home, where its other fields are
        // created, is the Panel child with the Animator.
        auth.pnlActual = login;
        // The three menus are looked up by the names from Menus; mnuColegio is the one stored as
        // the exportación menu.
        auth.pnlMenuOperacionesFull = menuPanel.transform.Find("mnuFull").gameObject;
        auth.pnlMenuOperacionesAuditoria = menuPanel.transform.Find("mnuAuditoria").gameObject;
        auth.pnlMenuExportacion = menuPanel.transform.Find("mnuColegio").gameObject;

        var menu = mainScreen.GetComponent<menuControl>();
        menu._mnuOperacionesFull = auth.pnlMenuOperacionesFull;
        menu._mnuOperacionesAuditoria = auth.pnlMenuOperacionesAuditoria;
        menu._selectedColor = new Color(1f, 0.6f, 0f);
        menu._unselectedColor = Color.white;

        // Every other script with a public pnlActual gets a hidden object named after the script
        // under MainArea, used both as its pnlActual and as its home. Setting it before Fill keeps
        // Fill from creating a second one.
        var homes = new Dictionary<Type, GameObject> { [typeof(Authentication)] = loginPanel };
        foreach (var type in Scripts.Where(t => t.GetField("pnlActual") != null && t != typeof(Authentication)))
        {
            homes[type] = Hidden(type.Name, mainArea);
            type.GetField("pnlActual").SetValue(mainScreen.GetComponent(type), homes[type]);
        }
        // These are set before Fill so they keep the previous screen's panel instead of
        // shared["pnlCaller"], which is Inicio.
        mainScreen.GetComponent<IngresoOrden2>().pnlCaller = homes[typeof(IngresoOrden)];
        mainScreen.GetComponent<IngresoOrden3>().pnlCaller = homes[typeof(IngresoOrden2)];
        mainScreen.GetComponent<IngresoOrden5>().pnlCaller = homes[typeof(IngresoOrden2)];
        mainScreen.GetComponent<VisualizarOrden>().pnlCaller = homes[typeof(Auditoria)];
        menu._pnlIngresoOrden = homes[typeof(IngresoOrden)];
        menu._pnlIngresoOrden2 = homes[typeof(IngresoOrden2)];
        menu._pnlIngresoOrden3 = homes[typeof(IngresoOrden3)];
        menu._pnlAuditoria = homes[typeof(Auditoria)];
        // _pnlOrdenConsulta is given VisualizarOrden's panel.
        menu._pnlOrdenConsulta = homes[typeof(VisualizarOrden)];
        menu._pnlExportacion = homes[typeof(ExportacionNew)];

        // Order matters here. OrdenConsulta and Historial use VisualizarOrden's pnlInfo and
        // pnlHistoria as homes, which exist only after VisualizarOrden, earlier in Scripts, has
        // been filled. Scripts with no home entry, such as RESTAccess, fill under MainScreen
        // itself.
        foreach (var type in Scripts)
        {
            if (type == typeof(OrdenConsulta)) homes[type] = mainScreen.GetComponent<VisualizarOrden>().pnlInfo;
            if (type == typeof(Historial)) homes[type] = mainScreen.GetComponent<VisualizarOrden>().pnlHistoria;
            Fill(mainScreen.GetComponent(type), homes.TryGetValue(type, out var home) ? home : mainScreen, mainScreen, shared);
        }

        var lcExample = new GameObject("LCExample", mainScreen.transform);
        // LCExampleScript sits on its own child object, which is also its home.
        Fill(lcExample.AddComponent<LCExampleScript>(), lcExample, mainScreen, shared);

        var tabHandler = login.AddComponent<TabHandler>();
        // Uses the user and password fields that Fill created for Authentication, so this must
        // come after the Fill loop.
        tabHandler._childs = new List<GameObject> { auth.txtUsuario.gameObject, auth.txtContraseña.gameObject };

        var ingresoOrden = mainScreen.GetComponent<IngresoOrden>();
        // The search components exist only once Fill has run, so their service paths are set
        // afterwards.
        ingresoOrden.uiddObraSocialCredencial.serviceURI = ingresoOrden.uiddObraSocialTipoNroDocumento.serviceURI = "/ObrasSociales";
        var ingresoOrden2 = mainScreen.GetComponent<IngresoOrden2>();
        ingresoOrden2.uiddMedicosPrescriptores.serviceURI = "/Medicos";
        foreach (var option in new[] { "SELECCIONE IVA", "APLICA IVA", "NO APLICA IVA" }) ingresoOrden2.chkIVA.options.Add(new Dropdown.OptionData(option));
        // Refreshes the caption after the three options are added, so it shows the selected
        // option's text.
        ingresoOrden2.chkIVA.RefreshShownValue();
        var auditoria = mainScreen.GetComponent<Auditoria>();
        var exportacionNew = mainScreen.GetComponent<ExportacionNew>();
        foreach (var search in new[] { auditoria.uiddEntidad, exportacionNew.uiddEntidad }) search.serviceURI = "/Entidades";
        foreach (var search in new[] { auditoria.uiddMedico, exportacionNew.uiddMedico }) search.serviceURI = "/Medicos";
        foreach (var search in new[] { auditoria.uiddObraSocial, exportacionNew.uiddObraSocial }) search.serviceURI = "/ObrasSociales";

        var visualizarOrden = mainScreen.GetComponent<VisualizarOrden>();
        visualizarOrden.txtZoom.text = "100%";
        visualizarOrden.cboEstado.onValueChanged.AddListener(visualizarOrden.cboEstadosChange);
        // cboDocumentos is the child that Children["VisualizarOrden.pnlActual"] added at the end
        // of VisualizarOrden's Fill.
        visualizarOrden.pnlActual.transform.Find("cboDocumentos").GetComponent<Dropdown>().onValueChanged.AddListener(visualizarOrden.cboDocumentosChange);
        // The toggle's bool is dropped; onChkExportada takes no argument.
        visualizarOrden.chkExportacion.onValueChanged.AddListener(on => visualizarOrden.onChkExportada());
        // Build returns only after this frame, so the first command already sees the scene after
        // one frame.
        Player.Frame();
        return mainScreen;
    }

    static GameObject Hidden(string name, GameObject parent)
    {
        var go = new GameObject(name, parent.transform);
        go.SetActive(false);
        return go;
    }

    /// <summary>Gives every null public field of the script (objects, components, assets) an object named after the field.</summary>
    static void Fill(Component script, GameObject home, GameObject mainScreen, Dictionary<string, GameObject> shared)
    {
        string scriptName = script.GetType().Name;
        // Only public instance fields are considered; properties and private fields are never set.
        var fields = script.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance);
        // Gives a field's GameObject, creating the value first if the field is still null. A
        // Component gives its gameObject, and any other value gives null. Used to reach a parent
        // field, which may therefore be created before its turn in field order.
        GameObject ObjectOf(FieldInfo field)
        {
            var value = field.GetValue(script);
            if (value == null) value = Create(field);
            return value as GameObject ?? (value as Component)?.gameObject;
        }
        // Types are checked in order: a shared GameObject name, another MainScreen script, Sprite,
        // Texture2D, Text[], then any GameObject or Component. Fields of other types (strings,
        // numbers, lists) stay null.
        object Create(FieldInfo field)
        {
            string key = scriptName + "." + field.Name;
            Type type = field.FieldType;
            object value = null;
            if (type == typeof(GameObject) && shared.TryGetValue(field.Name, out var sharedObject)) value = sharedObject;
            else if (Scripts.Contains(type)) value = mainScreen.GetComponent(type);
            else if (type == typeof(Sprite)) value = Sprite.Create(new Texture2D(100, 100), new Rect(0, 0, 100, 100), new Vector2(0.5f, 0.5f));
            else if (type == typeof(Texture2D)) value = new Texture2D(100, 100);
            else if (type == typeof(Text[]))
            {
                // A field named F gets nine Text children, F1 to F9, under the home.
                var texts = new Text[9];
                for (int i = 0; i < 9; i++) texts[i] = Add(home, field.Name + (i + 1), typeof(Text)).GetComponent<Text>();
                value = texts;
            }
            else if (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
            {
                GameObject parent = home;
                // A Parents entry moves the object under another field's object, creating that one
                // first if needed. For example, IngresoOrden2.txtError goes under
                // IngresoOrden2.pnlError.
                if (Parents.TryGetValue(key, out var parentKey)) parent = ObjectOf(script.GetType().GetField(parentKey.Split('.')[1]));
                else if (scriptName == "IngresoOrden" && (field.Name.EndsWith("Credencial") || field.Name.EndsWith("TipoNroDocumento")) && !field.Name.StartsWith("pnl"))
                    parent = ObjectOf(script.GetType().GetField(field.Name.EndsWith("Credencial") ? "pnlIdentificacionCredencial" : "pnlIdentificacionTipoNroDocumento"));
                // For a Component field, Add creates the object with that component, plus the
                // extra parts Add gives a Dropdown or UIDropDownSearch. A GameObject field gets a
                // bare object.
                var go = Prefabs.Contains(key) ? new GameObject(field.Name, null, true) : Add(parent, field.Name, type == typeof(GameObject) ? null : type);
                // The option row of UIDropDownSearch also gets a Button, besides its Text child
                // from Children.
                if (key == "UIDropDownSearch.dropDownOption") go.AddComponent<Button>();
                // Fields starting with pnl or mnu start hidden, unless the name contains Container
                // or is in ShownPanels. So pnlError is hidden and pnlContainerResumen is shown.
                if (field.Name.StartsWith("pnl") || field.Name.StartsWith("mnu"))
                    if (!field.Name.Contains("Container") && !ShownPanels.Contains(field.Name)) go.SetActive(false);
                // Each "path:Type" spec adds a child: "FilaSelected/Remove:Button" on
                // IngresoOrden2.row creates FilaSelected, then Remove with a Button.
                if (Children.TryGetValue(key, out var children))
                    foreach (var child in children.Split(' ')) AddPath(go, child);
                // For a Component field the value is the component of the field's type on the new
                // object.
                value = type == typeof(GameObject) ? (object)go : go.GetComponent(type);
            }
            if (value != null) field.SetValue(script, value);
            return value;
        }
        // Only fields still null are created. Fields set by Build, or created earlier as a parent
        // through ObjectOf, are skipped, so nothing is created twice.
        foreach (var field in fields) if (field.GetValue(script) == null) Create(field);
        // Adds the named children of the panel itself, for example txtPaginaActual as an
        // InputField under Auditoria's home.
        if (Children.TryGetValue(scriptName + ".pnlActual", out var named))
            foreach (var child in named.Split(' ')) AddPath(home, child);
    }

    static void AddPath(GameObject parent, string spec)
    {
        var parts = spec.Split(':');
        // Intermediate names are reused when a child of that name already exists, otherwise
        // created; the last name is always added new.
        var names = parts[0].Split('/');
        for (int i = 0; i < names.Length - 1; i++)
            parent = parent.transform.Find(names[i])?.gameObject ?? new GameObject(names[i], parent.transform);
        // The type is looked up by short name in the assembly that holds Text, so "Button" becomes
        // UnityEngine.UI.Button. A spec without ":Type", or an unknown name, gives a bare object.
        Add(parent, names.Last(), parts.Length > 1 ? typeof(Text).Assembly.GetType("UnityEngine.UI." + parts[1]) : null);
    }

    /// <summary>A child object with its component; a Dropdown gets its caption, a UIDropDownSearch its input, list and option row.</summary>
    static GameObject Add(GameObject parent, string name, Type type)
    {
        var go = new GameObject(name, parent.transform);
        if (type == null) return go;
        var component = go.AddComponent(type);
        // A Text named lblX shows "X" ("lblCsc" shows "Csc").
        if (component is Text label && name.StartsWith("lbl")) label.text = name.Substring(3);
        // Each Dropdown gets a "Label" Text child as its caption.
        if (component is Dropdown dropdown) dropdown.captionText = new GameObject("Label", go.transform).AddComponent<Text>();
        if (component is UIDropDownSearch search)
        {
            // Builds the parts a search control holds: an InputField (the one CommandReader.Type
            // writes into) with a Placeholder, and a ScrollView with Viewport/Content and a
            // vertical Scrollbar.
            var input = Add(go, "InputField", typeof(InputField));
            Add(input, "Placeholder", typeof(Text));
            var scrollView = new GameObject("ScrollView", go.transform);
            AddPath(scrollView, "Viewport/Content");
            Add(scrollView, "ScrollbarVertical", typeof(Scrollbar));
            // Then fills the search's own fields with its object as home, no MainScreen and no
            // shared objects. Add and Fill call each other here.
            Fill(search, go, null, new Dictionary<string, GameObject>());
        }
        return go;
    }
}
