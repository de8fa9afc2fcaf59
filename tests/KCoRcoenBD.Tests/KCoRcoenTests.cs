/*
 * Each test runs against a ServicioKCoRcoen host opened in this process on a free loopback port,
 * with a fresh KCoRcoen pointed at it; xUnit builds a new instance of the class for each test and
 * calls Dispose afterwards, which closes both the component and the host. The tests drive the
 * component's public methods and check what comes back from the stub server through it. Server
 * faults are expected as COMException with the same message, and null and DBNull values are
 * expected in converted form. A host restart is expected to be survived through the stored login.
 * Because the stub keeps Midas packets in a static dictionary, data written earlier in the
 * process, even before a restart, stays readable.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.ServiceModel;
using KCoRcoenBD;
using KCoRcoenWCF;
using Xunit;

public class KCoRcoenTests : IDisposable
{
    /// <summary>
    /// This is the message the component is expected to raise after the fourth host restart in
    /// Reconexion_con_el_login_guardado.
    /// </summary>
    private const string Inactividad = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";

    private int puerto;
    private ServiceHost host;
    private KCoRcoen componente = new KCoRcoen();

    public KCoRcoenTests()
    {
        // Binding to port 0 lets the system pick a free port, and the listener is stopped so that
        // the host can open that same port.
        TcpListener libre = new TcpListener(IPAddress.Loopback, 0);
        libre.Start();
        puerto = ((IPEndPoint)libre.LocalEndpoint).Port;
        libre.Stop();
        host = ServicioKCoRcoen.Abrir(puerto);
        componente.Set_Appserver("localhost", puerto.ToString());
    }

    public void Dispose()
    {
        componente.Dispose();
        host.Close();
    }

    /// <summary>
    /// Logs in as "ana", which the stub server requires before any other call succeeds.
    /// </summary>
    private void Login()
    {
        object datos;
        string error;
        Assert.Equal(0, componente.ProgramLogin(new object[] { "ana" }, out datos, out error));
    }

    /// <summary>
    /// Closing and reopening the host drops the server-side session, since the stub keeps the user
    /// per session instance, while its static packets survive.
    /// </summary>
    private void ReiniciarServidor()
    {
        host.Close();
        host = ServicioKCoRcoen.Abrir(puerto);
    }

    [Fact]
    public void ProgramLogin_acepta_al_usuario()
    {
        object datos;
        string error;
        Assert.Equal(0, componente.ProgramLogin(new object[] { "ana" }, out datos, out error));
        Assert.Equal(new object[] { "ana" }, (object[])datos);
    }

    [Fact]
    public void Generic_reenvia_los_datos()
    {
        Login();
        object datos;
        Assert.Equal(2, componente.Generic(new object[] { "a", 7 }, out datos));
        Assert.Equal(new object[] { "a", 7 }, (object[])datos);
    }

    [Fact]
    public void BuscarFechaServidor_devuelve_el_reloj_del_servidor()
    {
        Login();
        // Server and test share the same process clock, so a window of one minute on either side
        // is enough.
        Assert.InRange(componente.BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
    }

    [Fact]
    public void ActualizarSalidas_llega_al_servidor()
    {
        Login();
        // The stub server runs in this process and logs through Console.WriteLine, so swapping
        // Console.Out captures its "[user] text" line; the finally restores the console even if
        // the call throws.
        TextWriter consola = Console.Out;
        StringWriter salida = new StringWriter();
        Console.SetOut(salida);
        try
        {
            componente.ActualizarSalidas("NOM001");
        }
        finally
        {
            Console.SetOut(consola);
        }
        Assert.Contains("[ana] sale del programa NOM001", salida.ToString());
    }

    [Fact]
    public void BuscarPathProgramaArreglo_responde_cada_programa_en_orden()
    {
        Login();
        object rutas;
        componente.BuscarPathProgramaArreglo(new object[] { "NOM001", "NOM002" }, "", "U", "ana", out rutas);
        Assert.Equal(new object[] { @"C:\Kactus\NOM001.exe", @"C:\Kactus\NOM002.exe" }, (object[])rutas);
    }

    [Fact]
    public void GenerarRMT_devuelve_lo_que_genera_el_servidor()
    {
        Login();
        Assert.Equal(3, componente.GenerarRMT(new object[] { "RMT", "2026", 12 }));
    }

    [Fact]
    public void AsignaEmpresa_y_EjecutarSQL()
    {
        Login();
        componente.AsignaEmpresa(new object[] { "01" });
        object datos;
        string error;
        Assert.Equal(0, componente.EjecutarSQL(new object[] { "SELECT 1" }, out datos, out error));
        Assert.Equal(new object[] { "SELECT 1", "01" }, (object[])datos);
        Assert.Equal(1, componente.EjecutarSQL(new object[] { "" }, out datos, out error));
        Assert.Equal("No hay sentencia SQL", error);
    }

    [Fact]
    public void AS_ApplyUpdates_y_AS_GetRecords_con_las_conversiones()
    {
        Login();
        object ownerData = null;
        object parametros = DBNull.Value;
        int cuenta;
        // The stub returns null from AS_ApplyUpdates, and the test expects the component to hand
        // back DBNull.Value instead.
        Assert.Same(DBNull.Value, componente.AS_ApplyUpdates("dsp", new byte[] { 1, 2 }, 0, out cuenta, ref ownerData));
        Assert.Equal(0, cuenta);
        Assert.Equal(new byte[] { 1, 2 }, componente.AS_GetRecords("dsp", -1, out cuenta, 0, null, ref parametros, ref ownerData));
        Assert.Equal(1, cuenta);
        parametros = "uno";
        // "otro" has no stored packet, so the stub answers with an empty byte array and a count of
        // 0.
        Assert.Equal(new byte[0], componente.AS_GetRecords("otro", -1, out cuenta, 0, "", ref parametros, ref ownerData));
        Assert.Equal(0, cuenta);
    }

    [Fact]
    public void Proveedores_Midas_y_conversiones_de_DBNull()
    {
        Login();
        object ownerData = null;
        object parametros = null;
        int cuenta;
        componente.AS_ApplyUpdates("dspNomina", new byte[] { 3 }, 0, out cuenta, ref ownerData);
        // Provider names come from the static dictionary shared by every test in the process, so
        // the test only checks that dspNomina is among them.
        Assert.Contains("dspNomina", ((string)componente.AS_GetProviderNames()).Split(','));
        Assert.Equal("dspNomina", componente.AS_GetParams("dspNomina", ref ownerData));
        Assert.Equal("fila", componente.AS_RowRequest("dspNomina", "fila", 0, ref ownerData));
        Assert.Equal("dato", componente.AS_DataRequest("dspNomina", new object[] { "dato" }));
        // DBNull.Value passed as Data is expected to come back as an empty string.
        Assert.Equal("", componente.AS_DataRequest("dspNomina", DBNull.Value));
        componente.AS_Execute("dspNomina", "DELETE FROM NOMINA", ref parametros, ref ownerData);
        Assert.Equal("DELETE FROM NOMINA", parametros);
        object datos;
        // DBNull.Value passed as input is expected to reach the server as a one-element array
        // holding "", which gives a count of 1 and that array echoed back.
        Assert.Equal(1, componente.Generic(DBNull.Value, out datos));
        Assert.Equal(new object[] { "" }, (object[])datos);
    }

    [Fact]
    public void Login_rechazado_y_fallo_del_servidor()
    {
        object datos;
        string error;
        // The stub refuses an empty user with result 1 and this message.
        Assert.Equal(1, componente.ProgramLogin(new object[] { "" }, out datos, out error));
        Assert.Equal("Debe indicar el usuario", error);
        // With no session the stub throws a FaultException, and the component is expected to
        // surface it as a COMException carrying the same message.
        COMException ex = Assert.Throws<COMException>(() => componente.BuscarFechaServidor());
        Assert.Equal("La sesión no ha iniciado: ejecute ProgramLogin", ex.Message);
    }

    [Fact]
    public void Reconexion_con_el_login_guardado()
    {
        Login();
        object ownerData = null;
        object parametros = DBNull.Value;
        object datos;
        string error;
        int cuenta;
        // Each restart loses the server session, yet the next three calls are expected to succeed
        // through the stored login; the {5} packet written before the third restart is still read
        // back because the stub's dictionary is static.
        ReiniciarServidor();
        Assert.Equal(0, componente.EjecutarSQL(new object[] { "SELECT 1" }, out datos, out error));
        ReiniciarServidor();
        Assert.Same(DBNull.Value, componente.AS_ApplyUpdates("dsp", new byte[] { 5 }, 0, out cuenta, ref ownerData));
        ReiniciarServidor();
        Assert.Equal(new byte[] { 5 }, componente.AS_GetRecords("dsp", -1, out cuenta, 0, "", ref parametros, ref ownerData));
        ReiniciarServidor();
        // After the fourth restart the call is expected to fail, with a message that contains
        // Inactividad.
        Assert.Contains(Inactividad, Assert.Throws<COMException>(() => componente.BuscarFechaServidor()).Message);
    }

    [Fact]
    public void ProgramLogin_con_el_servidor_cerrado_responde_0_con_el_error()
    {
        Login();
        host.Close();
        object datos;
        string error;
        // With the host closed, the test expects result 0 and a non-empty error rather than an
        // exception.
        Assert.Equal(0, componente.ProgramLogin(new object[] { "ana" }, out datos, out error));
        Assert.False(String.IsNullOrEmpty(error));
        // Reopens the host on the same port so that Dispose has a host to close.
        host = ServicioKCoRcoen.Abrir(puerto);
    }

    [Fact]
    public void Dispose_cierra_el_canal()
    {
        Login();
        componente.Dispose();
        // After Dispose the component is expected to throw a COMException instead of reaching the
        // server.
        Assert.Throws<COMException>(() => componente.BuscarFechaServidor());
    }
}
