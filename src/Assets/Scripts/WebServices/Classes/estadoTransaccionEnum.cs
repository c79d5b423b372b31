/// <summary>
/// Summary description for estadoTransaccionEnum
/// </summary>
/// 
public enum estadoTransaccionEnum
{
    OrdenVerificadaSinImagenes = 1,
    VerificadaYRechazada = 3,
    ImagenesCargadas = 6
}
