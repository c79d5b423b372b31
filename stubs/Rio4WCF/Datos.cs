// Replacement of the Rio4WCF REST service (and of the file server for the scanned images): the data kept in memory (loaded from datos.json, never written back) and how the project's DTOs are built from it.
using System;
using System.Collections.Generic;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using Newtonsoft.Json;

namespace Rio4WCF
{
    public class Login { public int id; public string usuario, password, nombre; public int idEntidad, idMedico; public bool isSupervisor; }
    public class Medico { public int id; public string nombre, apellido, numeroMatricula; public int idEspecialidad; public List<int> entidades = new List<int>(); }
    public class ObraSocial { public int id; public string nombre, codigoObraSocial; public char gravada = 'N'; public List<planObraSocial> planes = new List<planObraSocial>(); }
    public class Prestacion { public int id, idEntidad, idObraSocial; public string codigoPrestacion, descripcionPrestacion; public float importePrestacion, porcentajeCoseguro, porcentajeIncremento; public bool activo = true; }
    public class Afiliado
    {
        public int id, idProvincia, idTipoDocumento, idObraSocial, idPlan;
        public string nombre, apellido, direccion, codigoPostal, ciudad, telefono, email, cuil, fechaNacimiento,
            numeroDocumento, vigenciaDesde, vigenciaHasta, credencial, csc, nroOrden;
        public char sexo = 'M';
        public bool activo = true;
    }
    public class Item { public int nroItem, idPrestacion, cantidad = 1; public float arancel; }
    public class Orden
    {
        public int id, idEntidad, idMedicoEfector, idMedicoPrescriptor = -1, idAfiliado, idObraSocial, idPlan, idTipoTransaccion, idTipoOrden, idEstado;
        public string nroAutorizacionInterno, fecha, hora, observacion, mensajeSistema, nroPreautorizacion, nroAutorizacionObraSocial;
        public char gravada = 'N';
        public bool exportada;
        public List<int> prestaciones = new List<int>();   // compact form in datos.json: one prestación id per item
        public List<Item> items = new List<Item>();
    }
    public class Auditoria { public int id, idLogin, idTransaccion, idEstadoTransaccion; public string fecha, hora; }
    public class Documento { public int id; public string nroAutorizacionInterno, frente, dorso; }
    public class Exportacion
    {
        public int id, idLogin, cantidadOrdenes;
        public int? idEstadoTransaccion, idEntidad, idMedicoEfector, idObraSocial;
        public string fechaHora, fechaDesde, fechaHasta;
        public long ordenDesde = -1, ordenHasta = -1;
    }

    public class Datos
    {
        public List<Login> logins = new List<Login>();
        public List<provincia> provincias = new List<provincia>();
        public List<tipoDocumento> tiposDocumentos = new List<tipoDocumento>();
        public List<tipoTransaccion> tiposTransacciones = new List<tipoTransaccion>();
        public List<tipoOrden> tiposOrdenes = new List<tipoOrden>();
        public List<estadoTransaccion> estadoTransacciones = new List<estadoTransaccion>();
        public List<especialidad> especialidades = new List<especialidad>();
        public List<entidad> entidades = new List<entidad>();
        public List<Medico> medicos = new List<Medico>();
        public List<ObraSocial> obrasSociales = new List<ObraSocial>();
        public List<Prestacion> prestaciones = new List<Prestacion>();
        public List<Afiliado> afiliados = new List<Afiliado>();
        public List<Orden> ordenes = new List<Orden>();
        public List<Auditoria> auditorias = new List<Auditoria>();
        public List<Documento> documentos = new List<Documento>();
        public List<Exportacion> exportaciones = new List<Exportacion>();

        [JsonIgnore] public string urlImagenes = "";   // "<prefix>Imagenes/"

        public static Datos Cargar(string path)
        {
            Datos d = JsonConvert.DeserializeObject<Datos>(File.ReadAllText(path));
            foreach (Orden o in d.ordenes)
            {
                Afiliado a = d.afiliados.Find(x => x.id == o.idAfiliado);
                if (o.idObraSocial == 0 && a != null) o.idObraSocial = a.idObraSocial;
                if (o.idPlan == 0 && a != null) o.idPlan = a.idPlan;
                if (o.items.Count == 0)
                    for (int i = 0; i < o.prestaciones.Count; i++)
                    {
                        Prestacion p = d.prestaciones.Find(x => x.id == o.prestaciones[i]);
                        o.items.Add(new Item { nroItem = i + 1, idPrestacion = o.prestaciones[i], arancel = p == null ? 0 : d.Arancel(p, o.idTipoTransaccion) });
                    }
                if (o.nroAutorizacionObraSocial == null) o.nroAutorizacionObraSocial = o.idEstado == 2 ? "" : d.NroAutorizacionObraSocial(o);
            }
            return d;
        }

        public static string S(string s) { return s ?? ""; }
        public static string Ahora(string formato) { return DateTime.Now.ToString(formato, System.Globalization.CultureInfo.InvariantCulture); }

        // Arancel as the client computes it: importe * coseguro%, plus incremento% when the tipo de transacción says so.
        public float Arancel(Prestacion p, int idTipoTransaccion)
        {
            float arancel = p.importePrestacion * (p.porcentajeCoseguro / 100);
            tipoTransaccion tt = tiposTransacciones.Find(x => x.id == idTipoTransaccion);
            if (tt != null && tt.incremento) arancel *= (1 + p.porcentajeIncremento / 100);
            return arancel;
        }

        public string NroAutorizacionObraSocial(Orden o)
        {
            return S(OS(o.idObraSocial).codigoObraSocial).PadLeft(4, '0') + S(o.nroAutorizacionInterno).PadLeft(6, '0');
        }

        public static long Nro(string s) { long n; return long.TryParse((s ?? "").Trim(), out n) ? n : -1; }

        // The barcode number: "99" + nroAutorizacionInterno padded to 10 digits (the export takes Substring(2)).
        public static string NumeroBarras(Orden o) { return "99" + S(o.nroAutorizacionInterno).Trim().PadLeft(10, '0'); }

        public static string BarrasPngBase64(string numero)
        {
            var writer = new ZXing.BarcodeWriter { Format = ZXing.BarcodeFormat.CODE_128, Options = new ZXing.Common.EncodingOptions { Width = 300, Height = 80 } };
            using (var bmp = writer.Write(numero))
            using (var ms = new MemoryStream())
            {
                bmp.Save(ms, ImageFormat.Png);
                return Convert.ToBase64String(ms.ToArray());
            }
        }

        // ---- one DTO from the data (always fresh objects; strings never null) ----
        public obraSocial OS(int id)
        {
            ObraSocial o = obrasSociales.Find(x => x.id == id);
            return o == null ? new obraSocial { id = id, nombre = "", codigoObraSocial = "", gravada = 'N' }
                             : new obraSocial { id = o.id, nombre = S(o.nombre), codigoObraSocial = S(o.codigoObraSocial), gravada = o.gravada };
        }
        public planObraSocial Plan(int id)
        {
            planObraSocial p = obrasSociales.SelectMany(o => o.planes).FirstOrDefault(x => x.id == id);
            return new planObraSocial { id = id, nombrePlan = p == null ? "" : S(p.nombrePlan) };
        }
        public provincia Provincia(int id)
        {
            provincia p = provincias.Find(x => x.id == id);
            return new provincia { id = id, codigoProvincia = S(p?.codigoProvincia), descripcionProvincia = S(p?.descripcionProvincia) };
        }
        public tipoDocumento TipoDocumento(int id)
        {
            tipoDocumento t = tiposDocumentos.Find(x => x.id == id);
            return new tipoDocumento { id = id, codigoTipoDocumento = S(t?.codigoTipoDocumento), descripcionTipoDocumento = S(t?.descripcionTipoDocumento) };
        }
        public tipoTransaccion TipoTransaccion(int id)
        {
            tipoTransaccion t = tiposTransacciones.Find(x => x.id == id);
            return new tipoTransaccion { id = id, codigoTipoTransaccion = S(t?.codigoTipoTransaccion), descripcionTipoTransaccion = S(t?.descripcionTipoTransaccion), incremento = t != null && t.incremento };
        }
        public tipoOrden TipoOrden(int id)
        {
            tipoOrden t = tiposOrdenes.Find(x => x.id == id);
            return new tipoOrden { id = id, codigoTipoOrden = S(t?.codigoTipoOrden), descripcionTipoOrden = S(t?.descripcionTipoOrden) };
        }
        public estadoTransaccion Estado(int id)
        {
            estadoTransaccion e = estadoTransacciones.Find(x => x.id == id);
            return new estadoTransaccion { id = id, descripcionEstadoTransaccion = S(e?.descripcionEstadoTransaccion) };
        }
        // The estado of an order: 999 carries the observation as its description.
        public estadoTransaccion EstadoOrden(Orden o)
        {
            return o.idEstado == 999 ? new estadoTransaccion { id = 999, descripcionEstadoTransaccion = S(o.observacion) } : Estado(o.idEstado);
        }
        // The estado filter of a search or an exportación: the special values the screens send, or an estado.
        public estadoTransaccion EstadoFiltro(int id)
        {
            switch (id)
            {
                case -1: return new estadoTransaccion { id = id, descripcionEstadoTransaccion = "TODOS" };
                case -2: return new estadoTransaccion { id = id, descripcionEstadoTransaccion = "TODOS LOS RECHAZOS" };
                case -3: return new estadoTransaccion { id = id, descripcionEstadoTransaccion = "TODOS LOS PENDIENTES" };
                default: return Estado(id);
            }
        }
        public entidad Entidad(int id)
        {
            entidad e = entidades.Find(x => x.id == id);
            return new entidad { id = id, razonSocial = S(e?.razonSocial), cuit = S(e?.cuit), codigoEntidad = S(e?.codigoEntidad) };
        }
        public especialidad Especialidad(int id)
        {
            especialidad e = especialidades.Find(x => x.id == id);
            return new especialidad { id = id, codigoEspecialidad = S(e?.codigoEspecialidad), descripcionEspecialidad = S(e?.descripcionEspecialidad) };
        }
        public medico Medico(int id)
        {
            Medico m = medicos.Find(x => x.id == id);
            return new medico { id = id, nombre = S(m?.nombre), apellido = S(m?.apellido), numeroMatricula = S(m?.numeroMatricula), especialidad = Especialidad(m == null ? 0 : m.idEspecialidad) };
        }
        public login Login(int id)
        {
            Login l = logins.Find(x => x.id == id);
            return new login { id = id, usuario = S(l?.usuario), nombre = S(l?.nombre) };
        }
        public prestacion Prestacion(Prestacion p)
        {
            obraSocial os = OS(p.idObraSocial);
            return new prestacion
            {
                id = p.id, obraSocial = os, codigoPrestacion = S(p.codigoPrestacion), descripcionPrestacion = S(p.descripcionPrestacion),
                importePrestacion = p.importePrestacion, porcentajeCoseguro = p.porcentajeCoseguro, porcentajeIncremento = p.porcentajeIncremento,
                gravado = os.gravada == 'S', activo = p.activo, Cantidad = 1
            };
        }
        public prestacion Prestacion(int id)
        {
            Prestacion p = prestaciones.Find(x => x.id == id);
            return p != null ? Prestacion(p) : new prestacion { id = id, obraSocial = OS(0), codigoPrestacion = "", descripcionPrestacion = "" };
        }

        public afiliado AfiliadoVacio()
        {
            return new afiliado
            {
                id = 0, nombre = "", apellido = "", direccion = "", codigoPostal = "", ciudad = "", telefono = "", email = "", cuil = "",
                fechaNacimiento = "", numeroDocumento = "", vigenciaDesde = "", vigenciaHasta = "", credencial = "", nroOrden = "",
                provincia = Provincia(0), tipoDocumento = TipoDocumento(0), obraSocial = OS(0), planObraSocial = Plan(0)
            };
        }
        // The afiliado with the obra social and plan it has, or (for an order) had when the order was made.
        public afiliado Afiliado(Afiliado a, int idObraSocial, int idPlan)
        {
            if (a == null) return AfiliadoVacio();
            return new afiliado
            {
                id = a.id, nombre = S(a.nombre), apellido = S(a.apellido), direccion = S(a.direccion), codigoPostal = S(a.codigoPostal),
                ciudad = S(a.ciudad), telefono = S(a.telefono), email = S(a.email), cuil = S(a.cuil), fechaNacimiento = S(a.fechaNacimiento),
                sexo = a.sexo, numeroDocumento = S(a.numeroDocumento), activo = a.activo, vigenciaDesde = S(a.vigenciaDesde),
                vigenciaHasta = S(a.vigenciaHasta), credencial = S(a.credencial), csc = a.csc, nroOrden = S(a.nroOrden),
                provincia = Provincia(a.idProvincia), tipoDocumento = TipoDocumento(a.idTipoDocumento),
                obraSocial = OS(idObraSocial), planObraSocial = Plan(idPlan)
            };
        }
        public afiliado Afiliado(Afiliado a) { return a == null ? AfiliadoVacio() : Afiliado(a, a.idObraSocial, a.idPlan); }

        // Why an item cannot be authorized ("" when it can).
        public string Rechazo(Item it, int idObraSocial)
        {
            Prestacion p = prestaciones.Find(x => x.id == it.idPrestacion);
            if (p == null) return "La prestación " + it.idPrestacion + " no existe";
            if (p.idObraSocial != idObraSocial)
                return "La prestación " + S(p.codigoPrestacion) + " " + S(p.descripcionPrestacion) + " no corresponde a la obra social " + OS(idObraSocial).nombre + " del afiliado";
            return "";
        }

        public List<transaccionDocumento> Documentos(string nroAutorizacionInterno)
        {
            return documentos.Where(x => Nro(x.nroAutorizacionInterno) == Nro(nroAutorizacionInterno) && Nro(nroAutorizacionInterno) >= 0)
                .Select(x => new transaccionDocumento
                {
                    id = x.id, nroAutorizacionInterno = Nro(x.nroAutorizacionInterno), pathDocumento = urlImagenes,
                    patharchivoscaneadofrente = urlImagenes + S(x.frente), patharchivoscaneadodorso = urlImagenes + S(x.dorso)
                }).ToList();
        }

        public ordenResult OrdenResult(Orden o)
        {
            var docs = Documentos(o.nroAutorizacionInterno);
            var r = new ordenResult
            {
                ErrorCode = 0, ErrorMessage = "", id = o.id, entidad = Entidad(o.idEntidad),
                afiliado = Afiliado(afiliados.Find(x => x.id == o.idAfiliado), o.idObraSocial, o.idPlan),
                medicoPrescriptor = o.idMedicoPrescriptor > 0 ? Medico(o.idMedicoPrescriptor) : new medico { id = -1, nombre = "", apellido = "", numeroMatricula = "" },
                medicoEfector = Medico(o.idMedicoEfector), tipoTransaccion = TipoTransaccion(o.idTipoTransaccion), estadoTransaccion = EstadoOrden(o),
                mensajeSistema = S(o.mensajeSistema), nroPreautorizacion = S(o.nroPreautorizacion), nroAutorizacionInterno = S(o.nroAutorizacionInterno),
                nroAutorizacionObraSocial = S(o.nroAutorizacionObraSocial), codigoBarras = BarrasPngBase64(NumeroBarras(o)),
                pathArchivoScaneadoFrente = docs.Count > 0 ? docs[0].patharchivoscaneadofrente : "",
                pathArchivoScaneadoDorso = docs.Count > 0 ? docs[0].patharchivoscaneadodorso : "",
                exportada = o.exportada, gravada = o.gravada, fecha = S(o.fecha), hora = S(o.hora), desdeApi = false,
                ordenDetail = new ordenResultItemList()
            };
            foreach (Item it in o.items)
            {
                string rechazo = Rechazo(it, o.idObraSocial);
                r.ordenDetail.Add(new ordenResultItem
                {
                    nroItem = it.nroItem, prestacion = Prestacion(it.idPrestacion), cantidad = it.cantidad, arancel = it.arancel,
                    estadoTransaccion = rechazo == "" ? EstadoOrden(o) : Estado(2), mensajeSistema = rechazo
                });
            }
            return r;
        }

        // The orders matching every filter of a search (no paging), ordered by id.
        public IEnumerable<Orden> Buscar(ordenBusqueda b)
        {
            string desde = string.IsNullOrEmpty(b.fechaDesde) ? "00000000" : b.fechaDesde.Trim();
            string hasta = string.IsNullOrEmpty(b.fechaHasta) ? "99999999" : b.fechaHasta.Trim();
            long nroDesde = Nro(b.nroOrdenDesde), nroHasta = Nro(b.nroOrdenHasta);
            return ordenes.Where(o =>
                string.CompareOrdinal(S(o.fecha), desde) >= 0 && string.CompareOrdinal(S(o.fecha), hasta) <= 0
                && EstadoCoincide(o.idEstado, b.idEstadoTransaccion)
                && (b.idEntidad <= 0 || o.idEntidad == b.idEntidad)
                && (b.idMedicoEfector <= 0 || o.idMedicoEfector == b.idMedicoEfector)
                && (b.idObraSocial <= 0 || o.idObraSocial == b.idObraSocial)
                && (nroDesde < 0 || Nro(o.nroAutorizacionInterno) >= nroDesde)
                && (nroHasta < 0 || Nro(o.nroAutorizacionInterno) <= nroHasta))
                .OrderBy(o => o.id).ToList();
        }

        static bool EstadoCoincide(int estado, int filtro)
        {
            switch (filtro)
            {
                case 0:
                case -1: return true;
                case -2: return estado == 2 || estado == 4;
                case -3: return estado == 1 || estado == 6;
                default: return estado == filtro;
            }
        }

        // One export row per order and prestación code.
        public List<ordenExport> Export(Orden o)
        {
            var filas = new List<ordenExport>();
            foreach (var grupo in o.items.GroupBy(it => Prestacion(it.idPrestacion).codigoPrestacion))
            {
                prestacion p = Prestacion(grupo.First().idPrestacion);
                filas.Add(new ordenExport
                {
                    ErrorCode = 0, ErrorMessage = "", id = o.id, entidad = Entidad(o.idEntidad),
                    afiliado = Afiliado(afiliados.Find(x => x.id == o.idAfiliado), o.idObraSocial, o.idPlan),
                    medicoPrescriptor = o.idMedicoPrescriptor > 0 ? Medico(o.idMedicoPrescriptor) : null,
                    medicoEfector = Medico(o.idMedicoEfector), tipoTransaccion = TipoTransaccion(o.idTipoTransaccion),
                    estadoTransaccion = EstadoOrden(o), tipoOrden = TipoOrden(o.idTipoOrden), obraSocial = OS(o.idObraSocial),
                    mensajeSistema = S(o.mensajeSistema), nroPreautorizacion = S(o.nroPreautorizacion),
                    nroAutorizacionInterno = S(o.nroAutorizacionInterno), nroAutorizacionObraSocial = S(o.nroAutorizacionObraSocial),
                    codigoBarras = NumeroBarras(o), pathArchivoScaneadoFrente = "", pathArchivoScaneadoDorso = "",
                    fecha = S(o.fecha), hora = S(o.hora), codigoPrestacion = grupo.Key,
                    cantidad = grupo.Sum(it => it.cantidad), arancel = grupo.Sum(it => it.arancel),
                    porcentajeCoseguro = p.porcentajeCoseguro, porcentajeIncremento = p.porcentajeIncremento, gravado = o.gravada == 'S'
                });
            }
            return filas;
        }

        public exportacion Exportacion(Exportacion e)
        {
            return new exportacion
            {
                id = e.id, fechaHora = S(e.fechaHora), fechaDesde = e.fechaDesde ?? "00000000", fechaHasta = e.fechaHasta ?? "99999999",
                login = Login(e.idLogin),
                estadoTransaccion = e.idEstadoTransaccion.HasValue ? EstadoFiltro(e.idEstadoTransaccion.Value) : null,
                entidad = e.idEntidad.HasValue ? Entidad(e.idEntidad.Value) : null,
                medicoEfector = e.idMedicoEfector.HasValue ? Medico(e.idMedicoEfector.Value) : null,
                obraSocial = e.idObraSocial.HasValue ? OS(e.idObraSocial.Value) : null,
                cantidadOrdenes = e.cantidadOrdenes, ordenDesde = e.ordenDesde, ordenHasta = e.ordenHasta
            };
        }
    }
}
