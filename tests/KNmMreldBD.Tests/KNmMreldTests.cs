/*
 * Runs the KNmMreld COM class against the KNmMreldServer stub, hosted in process on a free
 * loopback port. xUnit builds a new instance for each test, so every test gets its own host, and
 * Dispose closes it. Tests log in through Connect and check the replies of the IKNmMreld and
 * Midas.IAppServer calls. They also cover the failure paths: a rejected login, a server fault seen
 * as COMException, a restarted host and a disposed object. The server keeps one static in-memory
 * database for all sessions and hosts, so each test uses its own table names.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.ServiceModel;
using KNmMreldBD;
using Xunit;

public class KNmMreldTests : IDisposable
{
    readonly int port;
    ServiceHost host;
    /// <summary>
    /// Shared out and ref targets: Connect leaves the login reply in data, which
    /// ProgramLoginAnswersTheUserOrTheError reads right after.
    /// </summary>
    object data, owner;
    string error;

    /// <summary>
    /// Binding to port 0 lets the system pick a free port, which is read and released before the
    /// host takes it.
    /// </summary>
    public KNmMreldTests()
    {
        TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        host = KNmMreldServer.KNmMreldServer.Start(port);
    }

    public void Dispose()
    {
        host.Close();
    }

    /// <summary>
    /// Sets the address only, without logging in, for tests that need a session with no user.
    /// </summary>
    KNmMreld Open()
    {
        KNmMreld mreld = new KNmMreld();
        mreld.Set_Appserver("localhost", port.ToString());
        return mreld;
    }

    /// <summary>
    /// Fails the test at once if the login with a nonempty user and password does not return 0.
    /// </summary>
    KNmMreld Connect()
    {
        KNmMreld mreld = Open();
        Assert.Equal(0, mreld.ProgramLogin(new object[] { "ana", "clave" }, out data, out error));
        return mreld;
    }

    [Fact]
    public void ProgramLoginAnswersTheUserOrTheError()
    {
        Connect();
        Assert.Equal(new object[] { "ana" }, data);
        // A new object opens its own session, so the empty password is checked apart from the
        // login above.
        KNmMreld mreld = Open();
        Assert.Equal(1, mreld.ProgramLogin(new object[] { "ana", "" }, out data, out error));
        Assert.Equal("Usuario y clave son obligatorios", error);
    }

    [Fact]
    public void GenericCarriesTheCompanyAndTheItems()
    {
        KNmMreld mreld = Connect();
        mreld.AsignaEmpresa(new object[] { "Acme" });
        Assert.Equal(0, mreld.Generic(new object[] { "uno", 2 }, out data));
        Assert.Equal(new object[] { "ana", "Acme", "uno", 2 }, data);
        // DBNull.Value in place of an array comes back as one empty string item after the user and
        // the company.
        Assert.Equal(0, mreld.Generic(DBNull.Value, out data));
        Assert.Equal(new object[] { "ana", "Acme", "" }, data);
    }

    [Fact]
    public void BuscarFechaServidorGivesTheServersTime()
    {
        Assert.InRange(Connect().BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
    }

    [Fact]
    public void EjecutarSQLRunsStatementsAndReportsSQLiteErrors()
    {
        KNmMreld mreld = Connect();
        Assert.Equal(0, mreld.EjecutarSQL(new object[] { "create table sql_t (a, b)" }, out data, out error));
        Assert.Equal(0, mreld.EjecutarSQL(new object[] { "insert into sql_t values (?, ?)", 1, "x" }, out data, out error));
        Assert.Equal(0, mreld.EjecutarSQL(new object[] { "select * from sql_t" }, out data, out error));
        // SQLite gives integers back as long, hence 1L.
        Assert.Equal(new object[] { new object[] { 1L, "x" } }, data);
        Assert.Equal(1, mreld.EjecutarSQL(new object[] { "selec" }, out data, out error));
        Assert.Contains("syntax error", error);
    }

    [Fact]
    public void MidasProviderCallsWriteAndReadRows()
    {
        Midas.IAppServer appServer = Connect();
        object param = "uno";
        appServer.AS_Execute("midas_t", "create table midas_t (a)", ref param, ref owner);
        appServer.AS_Execute("midas_t", "insert into midas_t values (?)", ref param, ref owner);
        int errors, count;
        // No row failed, so the result is DBNull.Value rather than an error text.
        Assert.Equal(DBNull.Value, appServer.AS_ApplyUpdates("midas_t", "<d><midas_t><a>dos</a></midas_t></d>", -1, out errors, ref owner));
        Assert.Equal(0, errors);
        // param still holds "uno", which would otherwise be sent as a parameter of the read.
        param = DBNull.Value;
        // A Count of -1 asks for every row.
        string records = (string)appServer.AS_GetRecords("midas_t", -1, out count, 0, null, ref param, ref owner);
        Assert.Equal(2, count);
        Assert.Contains("<a>uno</a>", records);
        Assert.Contains("<a>dos</a>", records);
        Assert.Contains("midas_t", (string)appServer.AS_GetProviderNames());
        Assert.Equal("a", appServer.AS_GetParams("midas_t", ref owner));
        Assert.Equal("x,1", appServer.AS_DataRequest("midas_t", new object[] { "x", 1 }));
        Assert.Equal("fila", appServer.AS_RowRequest("midas_t", "fila", 0, ref owner));
    }

    [Fact]
    public void BuscarPathProgramaArregloNamesEachProgram()
    {
        Connect().BuscarPathProgramaArreglo(new object[] { "KNmA", "KNmB" }, "/p", "A", "ana", out data);
        Assert.Equal(new object[] { "KNmA.exe /p", "KNmB.exe /p" }, data);
    }

    [Fact]
    public void ActualizarSalidasRecordsTheExit()
    {
        KNmMreld mreld = Connect();
        mreld.ActualizarSalidas("KNmSalida");
        Assert.Equal(0, mreld.EjecutarSQL(new object[] { "select usuario from salidas where programa = ?", "KNmSalida" }, out data, out error));
        Assert.Equal(new object[] { new object[] { "ana" } }, data);
    }

    [Fact]
    public void GenerarRMTCountsTheItems()
    {
        Assert.Equal(3, Connect().GenerarRMT(new object[] { "a", "b", "c" }));
    }

    [Fact]
    public void ServerFaultArrivesAsCOMException()
    {
        KNmMreld mreld = Open();
        // Without ProgramLogin the server raises a fault, which reaches the caller as COMException
        // with the server's message.
        COMException e = Assert.Throws<COMException>(() => mreld.Generic(new object[] { "x" }, out data));
        Assert.Equal("No ha ingresado: llame primero a ProgramLogin", e.Message);
    }

    [Fact]
    public void LostSessionReconnectsAndLogsInAgain()
    {
        KNmMreld mreld = Connect();
        mreld.EjecutarSQL(new object[] { "create table lost_t (a)" }, out data, out error);
        mreld.EjecutarSQL(new object[] { "insert into lost_t values ('fila')" }, out data, out error);
        // The restart drops the session. The next call still succeeds, so KNmMreld must reconnect
        // and log in again by itself, and lost_t is still there because the database outlives the
        // host.
        host.Close();
        host = KNmMreldServer.KNmMreldServer.Start(port);
        Assert.Equal(0, mreld.EjecutarSQL(new object[] { "select a from lost_t" }, out data, out error));
        Assert.Equal(new object[] { new object[] { "fila" } }, data);
    }

    [Fact]
    public void DisposeClosesTheChannel()
    {
        KNmMreld mreld = Connect();
        mreld.Dispose();
        // Once disposed, the channel is closed and any further call throws COMException.
        Assert.Throws<COMException>(() => mreld.Generic(new object[] { "x" }, out data));
    }
}
