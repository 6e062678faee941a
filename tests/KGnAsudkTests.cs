/*
 * Runs the KGnAsudk client against the stub application server hosted in this process. Each test
 * gets its own host on a free loopback port, logs in as ana, and checks the results, return codes
 * and exceptions that the client hands back. Start builds a new in-memory database each time, so
 * no table or row carries over from one test to the next. The tests expect server faults and
 * client timeouts to surface as COMException. To force a timeout, a test slows inserts with a
 * trigger and shortens the channel's OperationTimeout through reflection.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.InteropServices;
using System.ServiceModel;
using KGnAsudkBD;
using Xunit;

public class KGnAsudkTests : IDisposable
{
    private readonly int port;
    private ServiceHost host;

    public KGnAsudkTests()
    {
        // Binding to port 0 lets the OS pick a free port, and the listener is stopped at once so
        // the service host can bind that port itself.
        TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        host = AppServer.KactusService.Start(port, "ana", "secreto");
    }

    public void Dispose()
    {
        // Abort shuts the host down at once without waiting for open sessions.
        host.Abort();
    }

    private KGnAsudk Connect(string password = "secreto")
    {
        KGnAsudk server = new KGnAsudk();
        server.Set_Appserver("localhost", port.ToString());
        object dataOut;
        string error;
        // A failed login fails the test right here, so every client made by this helper starts
        // with a logged-in session.
        Assert.Equal(0, server.ProgramLogin(new object[] { "ana", password }, out dataOut, out error));
        return server;
    }

    // Each insert into t then takes seconds on the server, and the calls of server time out after one second.
    private static void SlowInsertsOutlastTimeout(KGnAsudk server)
    {
        object dataOut;
        string error;
        // Table n holds the numbers 1 to 600, so the trigger's three-way cross join counts 600 ×
        // 600 × 600 = 216,000,000 combinations for each inserted row. The trigger can only be
        // created once table t exists, so callers create t first.
        server.EjecutarSQL(new object[] { "create table n as with recursive c(x) as (select 1 union all select x + 1 from c where x < 600) select x from c" }, out dataOut, out error);
        server.EjecutarSQL(new object[] { "create trigger slow after insert on t begin select count(*) from n a, n b, n c; end" }, out dataOut, out error);
        // The client's private field com is read by reflection, and this relies on it holding a
        // channel that implements IContextChannel.
        object com = typeof(KGnAsudk).GetField("com", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(server);
        ((IContextChannel)com).OperationTimeout = TimeSpan.FromSeconds(1);
    }

    [Fact]
    public void ProgramLogin_AcceptsGoodPassword_RejectsWrongOne()
    {
        KGnAsudk server = Connect();
        object dataOut;
        string error;
        // A second ProgramLogin on the same session succeeds again and puts the user name first in
        // dataOut.
        Assert.Equal(0, server.ProgramLogin(new object[] { "ana", "secreto" }, out dataOut, out error));
        Assert.Equal("ana", ((object[])dataOut)[0]);
        Assert.Equal("", error);

        // This client skips Connect, so the wrong password is checked on a session that has no
        // earlier login.
        KGnAsudk other = new KGnAsudk();
        other.Set_Appserver("localhost", port.ToString());
        Assert.Equal(1, other.ProgramLogin(new object[] { "ana", "mala" }, out dataOut, out error));
        Assert.Equal("Usuario o clave no validos", error);
    }

    [Fact]
    public void EjecutarSQL_RunsStatementsWithValues_AndReportsDatabaseErrors()
    {
        KGnAsudk server = Connect();
        object dataOut;
        string error;
        Assert.Equal(0, server.EjecutarSQL(new object[] { "create table t(a, b)" }, out dataOut, out error));
        // The values after the SQL text are bound in order to its ? marks.
        Assert.Equal(0, server.EjecutarSQL(new object[] { "insert into t values (?, ?)", 1, "x" }, out dataOut, out error));
        Assert.Equal(0, server.EjecutarSQL(new object[] { "select * from t" }, out dataOut, out error));
        // SQLite returns integers as Int64, so the 1 that was sent comes back as 1L.
        Assert.Equal(new object[] { new object[] { 1L, "x" } }, (object[])dataOut);

        // The misspelled keyword makes SQLite throw, and the server turns that into return code 1
        // with the message in error rather than a fault.
        Assert.Equal(1, server.EjecutarSQL(new object[] { "selec * from t" }, out dataOut, out error));
        Assert.Contains("syntax error", error);

        SlowInsertsOutlastTimeout(server);
        Assert.Throws<COMException>(() => server.EjecutarSQL(new object[] { "insert into t values (2, 'y')" }, out dataOut, out error));
        // Run locks the shared connection, so this query from a new session waits until the
        // timed-out insert has finished, and then counts its row.
        Connect().EjecutarSQL(new object[] { "select count(*) from t where a = 2" }, out dataOut, out error);
        Assert.Equal(new object[] { new object[] { 1L } }, (object[])dataOut);
    }

    [Fact]
    public void ProviderCalls_ReadTablesAndQueries()
    {
        KGnAsudk server = Connect();
        object dataOut;
        string error;
        server.EjecutarSQL(new object[] { "create table t(a, b)" }, out dataOut, out error);
        server.EjecutarSQL(new object[] { "insert into t values (1, 'x'), (2, 'y'), (3, 'z')" }, out dataOut, out error);
        object owner = null;
        object noParams = DBNull.Value;
        int recsOut;

        // An empty CommandText reads the whole table named by the provider, and a Count of -1 sets
        // no limit, so all three rows come back.
        object rows = server.AS_GetRecords("t", -1, out recsOut, 0, "", ref noParams, ref owner);
        Assert.Equal(3, recsOut);
        Assert.Equal(new object[] { 3L, "z" }, ((object[])rows)[2]);

        object values = new object[] { 1 };
        // The query matches a = 2 and a = 3, and a Count of 1 cuts the result down to the first of
        // these, y.
        rows = server.AS_GetRecords("t", 1, out recsOut, 0, "select b from t where a > ? order by a", ref values, ref owner);
        Assert.Equal(1, recsOut);
        Assert.Equal(new object[] { new object[] { "y" } }, (object[])rows);

        // RowRequest finds the row by the table's first column, here a, and gives null when
        // nothing matches.
        Assert.Equal(new object[] { 2L, "y" }, server.AS_RowRequest("t", 2, 0, ref owner));
        Assert.Null(server.AS_RowRequest("t", 9, 0, ref owner));
        // DataRequest gives back only the first value of the first row.
        Assert.Equal("z", server.AS_DataRequest("t", new object[] { "select b from t where a = ?", 3 }));
        // The list also holds the server's own tables, so the test only checks that t is among
        // them.
        Assert.Contains("t", ((string)server.AS_GetProviderNames()).Split(','));
        Assert.Equal(new object[] { "a", "b" }, server.AS_GetParams("t", ref owner));
    }

    [Fact]
    public void ProviderCalls_WriteRowsAndCommands()
    {
        KGnAsudk server = Connect();
        object dataOut;
        string error;
        server.EjecutarSQL(new object[] { "create table t(a primary key, b)" }, out dataOut, out error);
        object owner = null;
        int errorCount;

        object delta = new object[] { new object[] { 1, "x" }, new object[] { 2, "y" } };
        // No row failed, so the server returns null, and the test expects the client to hand that
        // back as DBNull.Value.
        Assert.Equal(DBNull.Value, server.AS_ApplyUpdates("t", delta, -1, out errorCount, ref owner));
        Assert.Equal(0, errorCount);

        delta = new object[] { new object[] { 1, "dup" }, new object[] { 3, "z" } };
        // Row 1 breaks the primary key and comes back as failed, while row 3 is still inserted.
        object failed = server.AS_ApplyUpdates("t", delta, -1, out errorCount, ref owner);
        Assert.Equal(1, errorCount);
        Assert.Equal(new object[] { new object[] { 1, "dup" } }, (object[])failed);

        object values = new object[] { "w", 2 };
        server.AS_Execute("t", "update t set b = ? where a = ?", ref values, ref owner);
        server.EjecutarSQL(new object[] { "select * from t order by a" }, out dataOut, out error);
        // Row 1 still holds x, so the failed duplicate changed nothing, and AS_Execute has set row
        // 2 to w.
        Assert.Equal(new object[] { new object[] { 1L, "x" }, new object[] { 2L, "w" }, new object[] { 3L, "z" } }, (object[])dataOut);

        SlowInsertsOutlastTimeout(server);
        delta = new object[] { new object[] { 4, "v" } };
        Assert.Throws<COMException>(() => server.AS_ApplyUpdates("t", delta, -1, out errorCount, ref owner));
    }

    [Fact]
    public void Generic_ReturnsRowCountAndRows()
    {
        KGnAsudk server = Connect();
        object dataOut;
        // The return value is the row count. UNION drops duplicates, so two equal values would
        // give 1 here.
        Assert.Equal(2, server.Generic(new object[] { "select ? union select ?", "a", "b" }, out dataOut));
        Assert.Equal(new object[] { new object[] { "a" }, new object[] { "b" } }, (object[])dataOut);
    }

    [Fact]
    public void BuscarFechaServidor_ReturnsServerNow()
    {
        // The server and the test read the same machine clock, so a one-minute window is enough.
        Assert.InRange(Connect().BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
    }

    [Fact]
    public void AsignaEmpresa_MarksSalidasAndRmtWithCompanyAndUser()
    {
        KGnAsudk server = Connect();
        object dataOut;
        string error;
        // The company is kept for the session and stamped, together with the logged-in user, on
        // the salidas and rmt rows written later.
        server.AsignaEmpresa(new object[] { "EMP1" });
        server.ActualizarSalidas("NOM01");
        server.EjecutarSQL(new object[] { "select codigo, usuario, empresa from salidas" }, out dataOut, out error);
        Assert.Equal(new object[] { new object[] { "NOM01", "ana", "EMP1" } }, (object[])dataOut);

        // GenerarRMT stores the values joined with | and returns the new row's id, which the query
        // below uses to find it.
        int id = server.GenerarRMT(new object[] { "a", 2 });
        server.EjecutarSQL(new object[] { "select empresa, datos from rmt where id = ?", id }, out dataOut, out error);
        Assert.Equal(new object[] { new object[] { "EMP1", "a|2" } }, (object[])dataOut);
    }

    [Fact]
    public void BuscarPathProgramaArreglo_FindsKnownCodes()
    {
        KGnAsudk server = Connect();
        object dataOut;
        string error;
        server.EjecutarSQL(new object[] { "insert into programas values ('NOM01', 'bin/nomina.exe')" }, out dataOut, out error);
        server.BuscarPathProgramaArreglo(new object[] { "NOM01", "XXX" }, "", "A", "ana", out dataOut);
        // The results keep the order of the codes asked for, with null for a code that is not in
        // programas.
        Assert.Equal(new object[] { "bin/nomina.exe", null }, (object[])dataOut);
    }

    [Fact]
    public void DroppedConnection_LogsInAgainAndAnswers()
    {
        KGnAsudk server = Connect();
        // Restarting the host drops the client's session along with its login, and Start brings up
        // a new, empty database.
        host.Abort();
        host = AppServer.KactusService.Start(port, "ana", "secreto");
        object owner = null;
        object noParams = DBNull.Value;
        int recsOut;
        // The new session rejects every call until ProgramLogin runs, so getting a result means
        // the client reconnected and logged in again.
        Assert.Empty((object[])server.AS_GetRecords("programas", -1, out recsOut, 0, "", ref noParams, ref owner));

        host.Abort();
        host = AppServer.KactusService.Start(port, "ana", "secreto");
        object dataOut;
        string error;
        Assert.Equal(0, server.EjecutarSQL(new object[] { "select ?", 7 }, out dataOut, out error));
        Assert.Equal(new object[] { new object[] { 7L } }, (object[])dataOut);
    }

    [Fact]
    public void ServerFault_ReachesCallerAsCOMException()
    {
        KGnAsudk server = new KGnAsudk();
        server.Set_Appserver("localhost", port.ToString());
        // No ProgramLogin was done, so the server faults, and the test expects the fault's message
        // to arrive unchanged in a COMException.
        COMException exc = Assert.Throws<COMException>(() => server.BuscarFechaServidor());
        Assert.Equal("La sesion no ha iniciado con ProgramLogin", exc.Message);
    }

    [Fact]
    public void Dispose_ClosesTheChannel()
    {
        KGnAsudk server = Connect();
        server.Dispose();
        // Unlike a dropped connection, a disposed client is expected not to reconnect, so its next
        // call throws.
        Assert.Throws<COMException>(() => server.BuscarFechaServidor());
    }
}
