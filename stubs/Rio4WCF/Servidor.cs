// Replacement of the Rio4WCF REST service (and of the file server for the scanned images): an HttpListener that answers the client's POST routes with the project's DTOs as JSON, and serves Imagenes/ by GET.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Newtonsoft.Json;

namespace Rio4WCF
{
    public class Servidor
    {
        const int PorPagina = 10;
        readonly string _prefix, _datosPath, _imagenes, _basePath;
        readonly object _lock = new object();
        HttpListener _listener;
        Datos _datos;

        public Servidor(string prefix, string datosPath)
        {
            _prefix = prefix.EndsWith("/") ? prefix : prefix + "/";
            _datosPath = Path.GetFullPath(datosPath);
            _imagenes = Path.Combine(Path.GetDirectoryName(_datosPath), "Imagenes");
            // the path part of the prefix, e.g. "/Rio4WCF/" (the host may be + or *, which Uri does not take)
            _basePath = Regex.Replace(_prefix, "^[a-zA-Z]+://[^/]*", "");
        }

        public void Start()
        {
            _datos = Datos.Cargar(_datosPath);
            _datos.urlImagenes = Regex.Replace(_prefix, "^([a-zA-Z]+://)[+*]", "${1}localhost") + "Imagenes/";
            _listener = new HttpListener();
            _listener.Prefixes.Add(_prefix);
            _listener.Start();
            new Thread(Escuchar) { IsBackground = true, Name = "Rio4WCF" }.Start();
        }

        public void Stop()
        {
            if (_listener == null) return;
            try { _listener.Stop(); _listener.Close(); } catch (Exception) { }
            _listener = null;
        }

        void Escuchar()
        {
            HttpListener listener = _listener;
            while (listener != null && listener.IsListening)
            {
                HttpListenerContext ctx;
                try { ctx = listener.GetContext(); }
                catch (Exception) { break; }
                ThreadPool.QueueUserWorkItem(_ => Atender(ctx));
            }
        }

        void Atender(HttpListenerContext ctx)
        {
            try
            {
                string path = ctx.Request.RawUrl ?? "/";
                int q = path.IndexOf('?');
                if (q >= 0) path = path.Substring(0, q);
                path = Regex.Replace(path, "/{2,}", "/");
                if (!path.EndsWith("/")) path += "/";
                if (!path.StartsWith(_basePath, StringComparison.OrdinalIgnoreCase)) { Responder(ctx, 404, new { ErrorCode = 404, ErrorMessage = "Ruta desconocida" }); return; }
                string[] segs = path.Substring(_basePath.Length).Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries)
                    .Select(Uri.UnescapeDataString).ToArray();

                if (segs.Length > 1 && segs[0].Equals("Imagenes", StringComparison.OrdinalIgnoreCase))
                {
                    if (ctx.Request.HttpMethod != "GET") { Responder(ctx, 405, new { ErrorCode = 405, ErrorMessage = "Solo GET" }); return; }
                    Imagen(ctx, segs.Skip(1).ToArray());
                    return;
                }
                if (ctx.Request.HttpMethod != "POST") { Responder(ctx, 405, new { ErrorCode = 405, ErrorMessage = "Solo POST" }); return; }

                string body;
                using (var reader = new StreamReader(ctx.Request.InputStream, Encoding.UTF8)) body = reader.ReadToEnd();
                object resultado;
                lock (_lock) resultado = Ruta(segs, body);
                if (resultado == null) Responder(ctx, 404, new { ErrorCode = 404, ErrorMessage = "Ruta desconocida: /" + string.Join("/", segs) });
                else Responder(ctx, 200, resultado);
            }
            catch (JsonException ex) { Responder(ctx, 400, new { ErrorCode = 400, ErrorMessage = ex.Message }); }
            catch (Exception ex)
            {
                Console.Error.WriteLine("Rio4WCF: " + ex);
                Responder(ctx, 500, new { ErrorCode = 500, ErrorMessage = ex.Message });
            }
        }

        static void Responder(HttpListenerContext ctx, int status, object resultado)
        {
            Enviar(ctx, status, "application/json; charset=utf-8", Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(resultado)));
        }

        static void Enviar(HttpListenerContext ctx, int status, string tipo, byte[] bytes)
        {
            try
            {
                ctx.Response.StatusCode = status;
                ctx.Response.ContentType = tipo;
                ctx.Response.ContentLength64 = bytes.Length;
                ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
                ctx.Response.OutputStream.Close();
            }
            catch (Exception) { }
        }

        void Imagen(HttpListenerContext ctx, string[] partes)
        {
            string archivo = null;
            if (!partes.Any(p => p == ".." || p.Contains("\\")))
            {
                archivo = Path.Combine(_imagenes, Path.Combine(partes));
                if (!File.Exists(archivo) && Directory.Exists(Path.GetDirectoryName(archivo)))   // a name in another case
                    archivo = Directory.GetFiles(Path.GetDirectoryName(archivo)).FirstOrDefault(f => string.Equals(Path.GetFileName(f), Path.GetFileName(archivo), StringComparison.OrdinalIgnoreCase));
            }
            if (archivo == null || !File.Exists(archivo)) { Responder(ctx, 404, new { ErrorCode = 404, ErrorMessage = "No existe la imagen " + string.Join("/", partes) }); return; }
            string ext = Path.GetExtension(archivo).ToLowerInvariant();
            string tipo = ext == ".tif" || ext == ".tiff" ? "image/tiff" : ext == ".png" ? "image/png" : ext == ".jpg" || ext == ".jpeg" ? "image/jpeg" : "application/octet-stream";
            Enviar(ctx, 200, tipo, File.ReadAllBytes(archivo));
        }

        static T Leer<T>(string body) where T : new()
        {
            if (string.IsNullOrWhiteSpace(body)) return new T();
            T t = JsonConvert.DeserializeObject<T>(body);
            return t == null ? new T() : t;
        }

        static int Id(string s) { int n; return int.TryParse(s, out n) ? n : int.MinValue; }

        // The answer of a route, or null when there is no such route.
        object Ruta(string[] segs, string body)
        {
            Datos d = _datos;
            string[] k = segs.Select(s => s.ToLowerInvariant()).ToArray();
            var a = new List<string>();
            Func<string, bool> es = patron =>
            {
                string[] p = patron.Split('/');
                a.Clear();
                if (p.Length != k.Length) return false;
                for (int i = 0; i < p.Length; i++)
                {
                    if (p[i] == "*") a.Add(segs[i]);
                    else if (p[i] != k[i]) return false;
                }
                return true;
            };

            // {base}/Search/{text}
            int si = Array.LastIndexOf(k, "search");
            if (si >= 1 && si >= k.Length - 2)
                return Buscar(segs.Take(si).ToArray(), si == k.Length - 1 ? "" : segs[k.Length - 1].Trim());

            if (es("userauthentication"))
            {
                authInfo auth = Leer<authInfo>(body);
                string usuario = (auth.usuario ?? "").Trim().ToUpperInvariant();
                Login l = d.logins.Find(x => (x.usuario ?? "").ToUpperInvariant() == usuario && x.password == auth.password);
                if (l == null) return new authenticationResult { ErrorCode = 1, ErrorMessage = "Usuario o contraseña incorrectos", nombre = "" };
                return new authenticationResult { ErrorCode = 0, ErrorMessage = "", nombre = Datos.S(l.nombre), idLogin = l.id, idEntidad = l.idEntidad, idMedico = l.idMedico, isSupervisor = l.isSupervisor };
            }
            if (es("afiliado/tipodocumento/*/numerodocumento/*"))
                return AfiliadoResult(x => x.idTipoDocumento == Id(a[0]) && Datos.S(x.numeroDocumento).Trim() == a[1].Trim());
            if (es("afiliado/credencial/*"))
                return AfiliadoResult(x => Datos.S(x.credencial).Trim() == a[0].Trim());
            if (es("afiliado/credencial/*/nroorden/*"))
                return AfiliadoResult(x => Datos.S(x.credencial).Trim() == a[0].Trim() && Datos.S(x.nroOrden).Trim() == a[1].Trim());

            if (es("provincias"))
                return new provinciasListResult { ErrorMessage = "", provincias = Lista<provinciasList, provincia>(d.provincias.Select(x => d.Provincia(x.id))) };
            if (es("tiposdocumentos"))
                return new tiposDocumentosListResult { ErrorMessage = "", tiposDocumentos = Lista<tiposDocumentosList, tipoDocumento>(d.tiposDocumentos.Select(x => d.TipoDocumento(x.id))) };
            if (es("tipostransacciones"))
                return new tiposTransaccionesListResult { ErrorMessage = "", tiposTransacciones = Lista<tiposTransaccionesList, tipoTransaccion>(d.tiposTransacciones.Select(x => d.TipoTransaccion(x.id))) };
            if (es("tiposordenes"))
                return new tiposOrdenesListResult { ErrorMessage = "", tiposOrdenes = Lista<tiposOrdenesList, tipoOrden>(d.tiposOrdenes.Select(x => d.TipoOrden(x.id))) };
            if (es("estadotransacciones"))
                return new estadoTransaccionesListResult { ErrorMessage = "", estadoTransacciones = Lista<estadoTransaccionesList, estadoTransaccion>(d.estadoTransacciones.Select(x => d.Estado(x.id))) };
            if (es("medicos"))
                return new medicosListResult { ErrorMessage = "", medicos = Lista<medicosList, medico>(d.medicos.Select(x => d.Medico(x.id))) };
            if (es("medicos/entidad/*"))
                return new medicosListResult { ErrorMessage = "", medicos = Lista<medicosList, medico>(d.medicos.Where(x => x.entidades.Contains(Id(a[0]))).Select(x => d.Medico(x.id))) };
            if (es("entidades"))
                return new entidadesListResult { ErrorMessage = "", entidades = Lista<entidadesList, entidad>(d.entidades.Select(x => d.Entidad(x.id))) };
            if (es("obrassociales"))
                return new obrasSocialesListResult { ErrorMessage = "", obrasSociales = Lista<obrasSocialesList, obraSocial>(d.obrasSociales.Select(x => d.OS(x.id))) };
            if (es("obrasocial/*"))
            {
                ObraSocial os = d.obrasSociales.Find(x => x.id == Id(a[0]));
                return os == null ? new obraSocialResult { ErrorCode = 1, ErrorMessage = "No existe la obra social " + a[0] }
                                  : new obraSocialResult { ErrorMessage = "", obraSocial = d.OS(os.id) };
            }
            if (es("planesobrassociales/obrasocial/*"))
                return new planesObrasSocialesListResult { ErrorMessage = "", planesObrasSociales = Lista<planesObrasSocialesList, planObraSocial>(Planes(Id(a[0])).Select(x => d.Plan(x.id))) };

            if (es("prestaciones/entidad/buscar"))
            {
                busqueda b = Leer<busqueda>(body);
                string codigo = (b.codigo ?? "").Trim(), descripcion = (b.descripcion ?? "").Trim();
                return new prestacionesListResult
                {
                    ErrorMessage = "",
                    prestaciones = Lista<prestacionesList, prestacion>(d.prestaciones
                        .Where(p => p.activo && p.idEntidad == b.id
                                    && Datos.S(p.codigoPrestacion).StartsWith(codigo, StringComparison.OrdinalIgnoreCase)
                                    && Datos.S(p.descripcionPrestacion).IndexOf(descripcion, StringComparison.OrdinalIgnoreCase) >= 0)
                        .Select(p => d.Prestacion(p)))
                };
            }

            if (es("autorizacion")) return Autorizar(Leer<orden>(body));
            if (es("orden/update"))
            {
                orden o = Leer<orden>(body);
                Orden ord = d.ordenes.Find(x => x.id == o.id);
                if (ord == null) return new insertedResult { ErrorCode = 1, ErrorMessage = "No existe la orden " + o.id, id = o.id };
                ord.idEstado = o.idEstado;
                ord.observacion = o.idEstado == 999 ? Datos.S(o.revisarObservaciones) : "";
                ord.exportada = o.exportada;
                return new insertedResult { ErrorCode = 0, ErrorMessage = "", id = ord.id };
            }
            if (es("orden/*"))
            {
                Orden ord = d.ordenes.Find(x => x.id == Id(a[0]));
                return ord == null ? new ordenResult { ErrorCode = 1, ErrorMessage = "No existe la orden " + a[0] } : d.OrdenResult(ord);
            }
            if (es("auditoria/add"))
            {
                auditoria au = Leer<auditoria>(body);
                var nueva = new Auditoria
                {
                    id = d.auditorias.Select(x => x.id).DefaultIfEmpty(0).Max() + 1, idLogin = au.idLogin, idTransaccion = au.idTransaccion,
                    idEstadoTransaccion = au.idEstadoTransaccion, fecha = Datos.Ahora("yyyyMMdd"), hora = Datos.Ahora("HHmmss")
                };
                d.auditorias.Add(nueva);
                return new insertedResult { ErrorCode = 0, ErrorMessage = "", id = nueva.id };
            }
            if (es("auditoria/*"))
            {
                var items = new auditoriasList();
                items.AddRange(d.auditorias.Where(x => x.idTransaccion == Id(a[0])).Select(x => new auditoriaItem
                {
                    id = x.id, login = d.Login(x.idLogin), idTransaccion = x.idTransaccion, estadoTransaccion = d.Estado(x.idEstadoTransaccion),
                    fecha = Datos.S(x.fecha), hora = Datos.S(x.hora)
                }));
                return new auditoriaResult { ErrorCode = 0, ErrorMessage = "", items = items };
            }
            if (es("ordenes"))
            {
                ordenBusqueda b = Leer<ordenBusqueda>(body);
                int pagina = Math.Max(1, b.paginaActual);
                return new ordenesListResult { ErrorMessage = "", ordenes = d.Buscar(b).Skip((pagina - 1) * PorPagina).Take(PorPagina).Select(d.OrdenResult).ToList() };
            }
            if (es("transacciondocumentos/*"))
            {
                var docs = new transaccionesDocumentosList();
                docs.AddRange(d.Documentos(a[0]));
                return new transaccionesDocumentosListResult { ErrorMessage = "", transaccionesDocumentos = docs };
            }
            if (es("ordenesexportresumen"))
            {
                var resumen = new exportacionesResumenList();
                resumen.AddRange(d.Buscar(Leer<ordenBusqueda>(body)).Where(o => !o.exportada).GroupBy(o => o.idObraSocial)
                    .Select(g => new exportacionResumen { obraSocial = d.OS(g.Key), cantidad = g.Count() }).OrderBy(r => r.obraSocial.nombre));
                return new exportacionesResumenListResult { ErrorMessage = "", exportacionesResumen = resumen };
            }
            if (es("ordenesexport"))
                return new ordenesExportListResult { ErrorMessage = "", ordenes = d.Buscar(Leer<ordenBusqueda>(body)).Where(o => !o.exportada).SelectMany(d.Export).ToList() };
            if (es("ordenessetexported"))
            {
                var marcadas = d.Buscar(Leer<ordenBusqueda>(body)).Where(o => !o.exportada).ToList();
                marcadas.ForEach(o => o.exportada = true);
                return new insertedResult { ErrorCode = 0, ErrorMessage = "", id = marcadas.Count };
            }
            if (es("exportacion/add"))
            {
                exportacion e = Leer<exportacion>(body);
                var nueva = new Exportacion
                {
                    id = d.exportaciones.Select(x => x.id).DefaultIfEmpty(0).Max() + 1, fechaHora = Datos.Ahora("yyyyMMddHHmm"),
                    fechaDesde = string.IsNullOrEmpty(e.fechaDesde) ? "00000000" : e.fechaDesde, fechaHasta = string.IsNullOrEmpty(e.fechaHasta) ? "99999999" : e.fechaHasta,
                    idLogin = e.login == null ? 0 : e.login.id, idEstadoTransaccion = e.estadoTransaccion?.id, idEntidad = e.entidad?.id,
                    idMedicoEfector = e.medicoEfector?.id, idObraSocial = e.obraSocial?.id,
                    cantidadOrdenes = e.cantidadOrdenes, ordenDesde = e.ordenDesde, ordenHasta = e.ordenHasta
                };
                d.exportaciones.Add(nueva);
                return new insertedResult { ErrorCode = 0, ErrorMessage = "", id = nueva.id };
            }
            if (es("exportaciones"))
            {
                exportacionBusquedaRequest b = Leer<exportacionBusquedaRequest>(body);
                string desde = (b.fechaDesde ?? "").Trim(), hasta = (b.fechaHasta ?? "").Trim();
                var lista = new exportacionesList();
                lista.AddRange(d.exportaciones.OrderBy(x => x.id)
                    .Where(x => desde == "" || string.CompareOrdinal(Datos.S(x.fechaHora), desde) >= 0)
                    .Where(x => hasta == "" || string.CompareOrdinal(Datos.S(x.fechaHora).Substring(0, Math.Min(8, Datos.S(x.fechaHora).Length)), hasta) <= 0)
                    .Select(d.Exportacion));
                return new exportacionesListResult { ErrorMessage = "", exportaciones = lista };
            }
            return null;
        }

        static L Lista<L, T>(IEnumerable<T> items) where L : List<T>, new()
        {
            var l = new L();
            l.AddRange(items);
            return l;
        }

        List<planObraSocial> Planes(int idObraSocial)
        {
            ObraSocial os = _datos.obrasSociales.Find(x => x.id == idObraSocial);
            return os == null ? new List<planObraSocial>() : os.planes;
        }

        afiliadoResult AfiliadoResult(Predicate<Afiliado> criterio)
        {
            return new afiliadoResult { ErrorCode = 0, ErrorMessage = "", afiliado = _datos.Afiliado(_datos.afiliados.Find(criterio)) };
        }

        // {base}/Search/{text}: the rows of that base whose description contains text.
        object Buscar(string[] baseSegs, string texto)
        {
            Datos d = _datos;
            string b = string.Join("/", baseSegs).ToLowerInvariant();
            IEnumerable<dropDownItem> filas;
            if (b == "obrassociales")
                filas = d.obrasSociales.Select(x => new dropDownItem { id = x.id, codigo = Datos.S(x.codigoObraSocial), descripcion = Datos.S(x.nombre) });
            else if (b.StartsWith("planesobrassociales/obrasocial/") && baseSegs.Length == 3)
                filas = Planes(Id(baseSegs[2])).Select(x => new dropDownItem { id = x.id, codigo = x.id.ToString(), descripcion = Datos.S(x.nombrePlan) });
            else if (b == "medicos" || (b.StartsWith("medicos/entidad/") && baseSegs.Length == 3))
                filas = d.medicos.Where(x => baseSegs.Length == 1 || x.entidades.Contains(Id(baseSegs[2])))
                    .Select(x => new dropDownItem { id = x.id, codigo = Datos.S(x.numeroMatricula), descripcion = Datos.S(x.apellido) + ", " + Datos.S(x.nombre) });
            else if (b == "entidades")
                filas = d.entidades.Select(x => new dropDownItem { id = x.id, codigo = Datos.S(x.codigoEntidad), descripcion = Datos.S(x.razonSocial) });
            else
                return null;
            return new dropDownListResult
            {
                ErrorCode = 0, ErrorMessage = "",
                opciones = Lista<dropDownList, dropDownItem>(filas.Where(x => x.descripcion.IndexOf(texto, StringComparison.OrdinalIgnoreCase) >= 0))
            };
        }

        // /Autorizacion: stores the afiliado and the order, authorized (estado 1) or rejected (estado 2).
        ordenResult Autorizar(orden o)
        {
            Datos d = _datos;
            if (o.afiliado == null) return new ordenResult { ErrorCode = 1, ErrorMessage = "La orden no tiene afiliado", id = -1 };
            Afiliado af = GuardarAfiliado(o.afiliado);
            var ord = new Orden
            {
                id = d.ordenes.Select(x => x.id).DefaultIfEmpty(0).Max() + 1,
                nroAutorizacionInterno = (d.ordenes.Select(x => Datos.Nro(x.nroAutorizacionInterno)).DefaultIfEmpty(100000).Max() + 1).ToString(),
                fecha = Datos.Ahora("yyyyMMdd"), hora = Datos.Ahora("HHmmss"),
                idEntidad = o.idEntidad, idMedicoEfector = o.idMedicoEfector, idMedicoPrescriptor = o.idMedicoPrescriptor > 0 ? o.idMedicoPrescriptor : -1,
                idAfiliado = af.id, idObraSocial = af.idObraSocial, idPlan = af.idPlan,
                idTipoTransaccion = o.idTipoTransaccion, idTipoOrden = o.idTipoOrden,
                nroPreautorizacion = Datos.S(o.nroPreautorizacion), gravada = o.gravada ?? 'N', exportada = false, observacion = ""
            };
            foreach (ordenDetail det in o.ordenDetail ?? new ordenDetailList())
                ord.items.Add(new Item { nroItem = det.nroItem, idPrestacion = det.idPrestacion, cantidad = 1, arancel = det.arancel });
            List<string> rechazos = ord.items.Select(it => d.Rechazo(it, ord.idObraSocial)).Where(m => m != "").Distinct().ToList();
            if (ord.items.Count == 0) rechazos.Add("La orden no tiene prestaciones");
            ord.idEstado = rechazos.Count > 0 ? 2 : 1;
            ord.mensajeSistema = rechazos.Count > 0 ? string.Join("; ", rechazos) : "AUTORIZADA";
            ord.nroAutorizacionObraSocial = rechazos.Count > 0 ? "" : d.NroAutorizacionObraSocial(ord);
            d.ordenes.Add(ord);
            return d.OrdenResult(ord);
        }

        Afiliado GuardarAfiliado(afiliado x)
        {
            Afiliado a = x.id != 0 ? _datos.afiliados.Find(y => y.id == x.id) : null;
            if (a == null)
            {
                a = new Afiliado { id = _datos.afiliados.Select(y => y.id).DefaultIfEmpty(0).Max() + 1 };
                _datos.afiliados.Add(a);
            }
            a.nombre = Datos.S(x.nombre); a.apellido = Datos.S(x.apellido); a.direccion = Datos.S(x.direccion);
            a.codigoPostal = Datos.S(x.codigoPostal); a.ciudad = Datos.S(x.ciudad); a.telefono = Datos.S(x.telefono);
            a.email = Datos.S(x.email); a.cuil = Datos.S(x.cuil); a.fechaNacimiento = Datos.S(x.fechaNacimiento);
            a.numeroDocumento = Datos.S(x.numeroDocumento); a.vigenciaDesde = Datos.S(x.vigenciaDesde); a.vigenciaHasta = Datos.S(x.vigenciaHasta);
            a.credencial = Datos.S(x.credencial); a.nroOrden = Datos.S(x.nroOrden); a.csc = x.csc;
            a.sexo = x.sexo ?? 'M'; a.activo = x.activo;
            a.idProvincia = x.provincia == null ? 0 : x.provincia.id;
            a.idTipoDocumento = x.tipoDocumento == null ? 0 : x.tipoDocumento.id;
            a.idObraSocial = x.obraSocial == null ? 0 : x.obraSocial.id;
            a.idPlan = x.planObraSocial == null ? 0 : x.planObraSocial.id;
            return a;
        }
    }

    public static class Program
    {
        public static void Main(string[] args)
        {
            string prefix = args.Length > 0 ? args[0] : "http://localhost:8080/Rio4WCF/";
            string datos = args.Length > 1 ? args[1] : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "datos.json");
            new Servidor(prefix, datos).Start();
            Console.WriteLine("Rio4WCF: escuchando en " + prefix + " (datos: " + datos + ")");
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
