// Does what a Delphi client of the Kactus suite does with the COM object KNmMreldBD.KNmMreld.
// Usage: Example.exe HOST PORT USER PASSWORD
using System;
using KNmMreldBD;

class Example
{
    static void Main(string[] args)
    {
        // One object serves both interfaces, so the login done through mreld also covers the AS_
        // calls through appServer.
        KNmMreld server = new KNmMreld();
        IKNmMreld mreld = server;
        Midas.IAppServer appServer = server;
        // Set_Appserver must come before the login. Fewer than four arguments throws
        // IndexOutOfRangeException.
        mreld.Set_Appserver(args[0], args[1]);
        object data, owner = null;
        string error;
        // A result of 1 means the login failed and error holds the reason, so nothing more is
        // tried.
        if (mreld.ProgramLogin(new object[] { args[2], args[3] }, out data, out error) == 1)
        {
            Console.WriteLine("ProgramLogin: 1 " + error);
            return;
        }
        Console.WriteLine("ProgramLogin: 0 " + Show(data));

        mreld.AsignaEmpresa(new object[] { "Empresa de " + args[2] });
        Console.WriteLine("Generic: " + mreld.Generic(new object[] { "uno", 2 }, out data) + " " + Show(data));
        Console.WriteLine("BuscarFechaServidor: " + mreld.BuscarFechaServidor());
        // "if not exists" lets the example run again against a server that already has the table.
        Console.WriteLine("EjecutarSQL: " + mreld.EjecutarSQL(new object[] { "create table if not exists empleados (codigo, nombre)" }, out data, out error) + " " + error);
        // Items after the SQL text fill its ? marks in order, here codigo 1 and the user name.
        Console.WriteLine("EjecutarSQL: " + mreld.EjecutarSQL(new object[] { "insert into empleados values (?, ?)", 1, args[2] }, out data, out error) + " " + error);

        object param = args[2] + " por AS_Execute";
        appServer.AS_Execute("empleados", "insert into empleados values (2, ?)", ref param, ref owner);
        int errors, count;
        object result = appServer.AS_ApplyUpdates("empleados", "<NewDataSet><empleados><codigo>3</codigo><nombre>" + args[2] + " por AS_ApplyUpdates</nombre></empleados></NewDataSet>", -1, out errors, ref owner);
        Console.WriteLine("AS_ApplyUpdates: " + errors + " errores " + result);
        // param still holds the text sent to AS_Execute. DBNull.Value replaces it so that text is
        // not passed again, and a Count of -1 asks for all rows.
        param = DBNull.Value;
        result = appServer.AS_GetRecords("empleados", -1, out count, 0, null, ref param, ref owner);
        Console.WriteLine("AS_GetRecords: " + count + " filas\n" + result);
        Console.WriteLine("AS_GetProviderNames: " + appServer.AS_GetProviderNames());
        Console.WriteLine("AS_GetParams: " + appServer.AS_GetParams("empleados", ref owner));
        Console.WriteLine("AS_DataRequest: " + appServer.AS_DataRequest("empleados", new object[] { args[2], 1 }));
        Console.WriteLine("AS_RowRequest: " + appServer.AS_RowRequest("empleados", "fila de " + args[2], 0, ref owner));

        mreld.BuscarPathProgramaArreglo(new object[] { "KNmMreld", "KNmNomina" }, "/u:" + args[2], "A", args[2], out data);
        Console.WriteLine("BuscarPathProgramaArreglo: " + Show(data));
        mreld.ActualizarSalidas("KNmMreld");
        Console.WriteLine("ActualizarSalidas, EjecutarSQL: " + mreld.EjecutarSQL(new object[] { "select * from salidas where usuario = ?", args[2] }, out data, out error) + " " + Show(data));
        Console.WriteLine("GenerarRMT: " + mreld.GenerarRMT(new object[] { "a", "b", "c" }));
        // After Dispose, further calls on the object throw COMException.
        server.Dispose();
    }

    /// <summary>
    /// Formats nested arrays recursively, so {{1, "x"}, null} prints as [[1, x], ]. Any value that
    /// is not an object array, null included, goes through Convert.ToString.
    /// </summary>
    static string Show(object value)
    {
        object[] items = value as object[];
        if (items == null)
            return Convert.ToString(value);
        string[] texts = Array.ConvertAll(items, Show);
        return "[" + String.Join(", ", texts) + "]";
    }
}
