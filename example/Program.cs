// Hace la parte del cliente Delphi: usa KCoRcoen solo por IKCoRcoen y Midas.IAppServer, como por COM.
// Uso: mono example/bin/Debug/net48/Example.exe <host> <puerto> <usuario> [<sql>]
using System;
using KCoRcoenBD;

class Program
{
    static int Main(string[] args)
    {
        // The same object is held through both IKCoRcoen and Midas.IAppServer, so every call below
        // shares one connection and one login.
        KCoRcoen componente = new KCoRcoen();
        IKCoRcoen kactus = componente;
        Midas.IAppServer appServer = componente;

        // args[0] is the host and args[1] the port, and they are set before any other call.
        kactus.Set_Appserver(args[0], args[1]);

        object datos;
        string error;
        // args[2] is the user; a result of 1 means the login was refused and error holds the
        // reason, which ends the program with exit code 1.
        int resultado = kactus.ProgramLogin(new object[] { args[2] }, out datos, out error);
        Console.WriteLine("ProgramLogin: " + resultado);
        if (resultado == 1)
        {
            Console.WriteLine(error);
            return 1;
        }

        kactus.AsignaEmpresa(new object[] { "01" });
        Console.WriteLine("AsignaEmpresa: 01");
        Console.WriteLine("BuscarFechaServidor: " + kactus.BuscarFechaServidor());
        // Generic returns a count and hands data back in datos; against the stub server, {"a","b"}
        // prints "Generic: 2 a,b".
        Console.WriteLine("Generic: " + kactus.Generic(new object[] { "a", "b" }, out datos) + " " + String.Join(",", (object[])datos));
        kactus.BuscarPathProgramaArreglo(new object[] { "NOM001", "NOM002" }, "", "U", args[2], out datos);
        Console.WriteLine("BuscarPathProgramaArreglo: " + String.Join(" ", (object[])datos));
        Console.WriteLine("GenerarRMT: " + kactus.GenerarRMT(new object[] { "RMT", "2026" }));
        // A fourth argument replaces the default query.
        resultado = kactus.EjecutarSQL(new object[] { args.Length > 3 ? args[3] : "SELECT * FROM EMPRESAS" }, out datos, out error);
        // datos is joined only on result 0, because on failure the stub server leaves it null and
        // error carries the message.
        Console.WriteLine("EjecutarSQL: " + resultado + " " + (resultado == 0 ? String.Join(" | ", (object[])datos) : error));

        object ownerData = null;
        object parametros = DBNull.Value;
        int cuenta;
        // ApplyUpdates stores the bytes under dspEmpresas, so GetRecords on the next line reads
        // the same packet back; against the stub server that prints 01-02-03 and registros 1.
        Console.WriteLine("AS_ApplyUpdates: " + appServer.AS_ApplyUpdates("dspEmpresas", new byte[] { 1, 2, 3 }, 0, out cuenta, ref ownerData) + ", errores " + cuenta);
        byte[] paquete = (byte[])appServer.AS_GetRecords("dspEmpresas", -1, out cuenta, 0, null, ref parametros, ref ownerData);
        Console.WriteLine("AS_GetRecords: " + BitConverter.ToString(paquete) + ", registros " + cuenta);
        Console.WriteLine("AS_GetProviderNames: " + appServer.AS_GetProviderNames());
        Console.WriteLine("AS_GetParams: " + appServer.AS_GetParams("dspEmpresas", ref ownerData));
        Console.WriteLine("AS_RowRequest: " + appServer.AS_RowRequest("dspEmpresas", "fila", 0, ref ownerData));
        Console.WriteLine("AS_DataRequest: " + appServer.AS_DataRequest("dspEmpresas", new object[] { "dato" }));
        // parametros carries the statement in and, being passed by ref, also receives what the
        // server sends back; the stub copies CommandText into it, so the printed line repeats the
        // statement.
        parametros = "UPDATE EMPRESAS SET ACTIVA = 1";
        appServer.AS_Execute("dspEmpresas", (string)parametros, ref parametros, ref ownerData);
        Console.WriteLine("AS_Execute: " + parametros);
        kactus.ActualizarSalidas("NOM001");
        Console.WriteLine("ActualizarSalidas: NOM001");

        // After Dispose the component no longer reaches the server, and the tests expect any later
        // call to throw a COMException.
        componente.Dispose();
        Console.WriteLine("Dispose");
        return 0;
    }
}
