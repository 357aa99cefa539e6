/*
 * NUnit fixtures. TestLaxParser runs LaxVotableParser over sample files one directory above the
 * working directory, over inline strings and over a local HTTP socket. TestLoadTable sends parsed
 * rows through SqlClient to the listener that SqlServerStandIn.Start returns, then reads them back
 * from the SQLite file it was given. TestVOTableUtil builds small DataSets, converts them with
 * VOTableUtil.DataSet2VOTable and checks that each cell's text parses back to the original value,
 * including after an XmlSerializer round trip.
 */
using System;
using NUnit;
using NUnit.Framework;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using System.Data;
using System.Data.SqlClient;
using System.Globalization;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using Microsoft.Data.Sqlite;
using net.taltaza.VOTable;

namespace net.taltaza.test 
{
[TestFixture]
public class TestLaxParser
{
    public TestLaxParser() 
    {
    }

    [Test]
    public void TestAllConeJsp()
    {

	// The constructor has already read the FIELDs and stopped at the first TR.
	LaxVotableParser p = new LaxVotableParser("../conejsp.xml");

	Assert.AreEqual(10,p.fields.Length,"Wrong number of fields") ;

	int ctr = 0;
	Assertion.AssertEquals("First field ","unique_id",p.fields[ctr++].name);
	Assertion.AssertEquals("second field ","name",p.fields[ctr++].name);


	// Every cell must be non-null, so each TD of the first row must hold text.
	string[] row = p.getNextRow();
	for ( int i= 0; i< row.Length; i++ ) 
	{
    	    Assertion.AssertNotNull("no data in col " + i, row[i]);
	    Console.Out.WriteLine(i + " " + row[i] + " " + p.fields[i].datatype);
	}

    }

    [Test]
    public void TestAllJavaVot() 
    {

	LaxVotableParser p = new 
	    LaxVotableParser("../java_votable.xml");

	Assertion.AssertEquals("Wrong number of fields",1,p.fields.Length) ;

	int ctr = 0;
	Assertion.AssertEquals("First field ","title",p.fields[ctr++].name);

	string[] row = p.getNextRow();
	for ( int i= 0; i< row.Length; i++ ) 
	{
    	    Assertion.AssertNotNull("no data in col " + i, row[i]);
	    Console.Out.WriteLine(i + " " + row[i] + " " + p.fields[i].datatype);
	}

    }
    [Test]
    public void TestDataSetXYZ() 
    {
	LaxVotableParser p = new 
	    LaxVotableParser("../abell.xml");
	// The overload with no argument reads only the first table.
	DataSet ds = p.readAsDataSet();

	DataTable dt = ds.Tables[0];

	Assertion.AssertEquals("Not enough cols",10,dt.Columns.Count);

	int ctr = 0;
	Assertion.AssertEquals("First col incorrect","unique_id",dt.Columns[ctr++].ColumnName);
	Assertion.AssertEquals("second col incorrect","name",dt.Columns[ctr++].ColumnName);
	Assertion.AssertEquals("third col incorrect type",typeof(System.Single),dt.Columns[ctr++].DataType);
	Assertion.Assert("Too few rows",dt.Rows.Count > 3);
	Assertion.AssertEquals("ra type",typeof(System.Single), dt.Columns["ra"].DataType);
	DataRow row = dt.Rows[0];
	for ( int i =0; i < dt.Columns.Count; i++ ) 
	{
	    Assertion.AssertNotNull("no data in col " + i, row[i]);
	    Console.Out.WriteLine(i + " " + row[i] + " " + dt.Columns[i].DataType);
	}
	// makeXYZ must add x, y and z columns holding the unit vector of ra and dec, in degrees.
	// Example: ra 0 and dec 0 give (1, 0, 0); ra 90 and dec 0 give about (0, 1, 0).
	VOTableUtil.makeXYZ(dt);
	// ra and dec are Single columns, so they unbox as float before widening; x, y and z are read
	// as double.
	double ra = (float) row["ra"] * Math.PI / 180, dec = (float) row["dec"] * Math.PI / 180;
	Assert.AreEqual(Math.Cos(dec) * Math.Cos(ra), (double) row["x"], 1e-9, "x");
	Assert.AreEqual(Math.Cos(dec) * Math.Sin(ra), (double) row["y"], 1e-9, "y");
	Assert.AreEqual(Math.Sin(dec), (double) row["z"], 1e-9, "z");
    }

    [Test]
    public void TestDataSetVizier() 
    {
	LaxVotableParser p = new LaxVotableParser("../AbellCatalog.xml");
	DataSet ds = p.readAsDataSet(true);

	DataTable dt = ds.Tables[0];

	Assertion.AssertEquals("Not enough cols",11,dt.Columns.Count);

	int ctr = 0;
	Assertion.AssertEquals("First col incorrect","_RAJ2000",dt.Columns[ctr++].ColumnName);
	Assertion.AssertEquals("second col incorrect","_DEJ2000",dt.Columns[ctr++].ColumnName);
	Assertion.AssertEquals("third col incorrect type",typeof(System.Int16),dt.Columns[ctr++].DataType);
	Assertion.Assert("Too few rows",dt.Rows.Count > 3);
	DataRow row = dt.Rows[0];
	for ( int i =0; i < dt.Columns.Count; i++ ) 
	{
	    Assertion.AssertNotNull("no data in col " + i, row[i]);
	    Console.Out.WriteLine(i + " " + row[i] + " " + dt.Columns[i].DataType);
	}
	// Works because readAsDataSet(true) leaves hasNextTable set; each later table comes back as
	// its own DataSet.
	while ( p.hasNextTable) 
	{
	    p.readToNextTable();
	    ds = p.readAsDataSet();
	    dt = ds.Tables[0];
	    row = dt.Rows[0];
	    for ( int i =0; i < dt.Columns.Count; i++ ) 
	    {
    		Assertion.AssertNotNull("no data in col " + i, row[i]);
		Console.Out.WriteLine(i + " " + row[i] + " " + dt.Columns[i].DataType);
	    }
	}
    }
    [Test]
    public void TestDataSetVizierReadAll() 
    {
	LaxVotableParser p = new LaxVotableParser("../AbellCatalog.xml");
	// false loops through every table into one DataSet.
	DataSet ds = p.readAsDataSet(false);

	DataTable dt = ds.Tables[0];
	Assertion.Assert("Not enough tables",ds.Tables.Count > 1);

	for ( int i = 0; i < ds.Tables.Count; i++ ) 
	{
	    Console.Out.WriteLine(i + " " + ds.Tables[i].TableName);
	}
    }

    private static LaxVotableParser ParseString(string xml)
    {
	// Feeds an in-memory string to the XmlTextReader constructor.
	return new LaxVotableParser(new XmlTextReader(new System.IO.StringReader(xml)));
    }

    [Test]
    public void TestReaderRules()
    {
	// Mixed letter case in element names, attribute names and the INT value checks
	// case-insensitive matching. The second TABLE has TRs with no DATA wrapper, which the lax
	// reader accepts.
	LaxVotableParser p = ParseString("<VOTABLE><RESOURCE><table Name='a'>\n<field NAME='x' DataType='INT'/>"
	    + "<DATA><TABLEDATA><TR><TD>1</TD></TR><TR><TD>2</TD></TR></TABLEDATA></DATA></table>\n"
	    + "<TABLE name='b' id='t2'><FIELD name='y' datatype='single'/><TR><TD>3</TD></TR></TABLE></RESOURCE></VOTABLE>");
	Assert.AreEqual("a", p.tableName);
	Assert.AreEqual("x", p.fields[0].name);
	Assert.AreEqual(dataType.@int, p.fields[0].datatype);
	Assert.AreEqual("1", p.getNextRow()[0]);
	Assert.IsTrue(p.hasNext);
	Assert.AreEqual("2", p.getNextRow()[0]);
	// The next TABLE ends the rows of the first and is already described.
	Assert.IsFalse(p.hasNext);
	Assert.IsTrue(p.hasNextTable);
	Assert.AreEqual("b", p.tableName);
	Assert.AreEqual("t2", p.tableID);
	// The second TABLE has not been entered yet, so getNextRow throws "No More Rows".
	Assert.Throws<Exception>(() => p.getNextRow());
	p.readToNextTable();
	// The datatype value "single" maps to float.
	Assert.AreEqual(dataType.@float, p.fields[0].datatype);
	Assert.AreEqual("3", p.getNextRow()[0]);
	// At the end of the document, both flags end false.
	Assert.IsFalse(p.hasNext || p.hasNextTable);
	// An empty TD keeps its slot, and text after the last row is no cell.
	p = ParseString("<TABLE><FIELD name='a'/><FIELD name='b'/><TR><TD></TD><TD>5</TD></TR><TR><TD>4</TD><TD></TD></TR><INFO>note</INFO></TABLE>");
	Assert.AreEqual(new string[] { null, "5" }, p.getNextRow());
	Assert.AreEqual(new string[] { "4", null }, p.getNextRow());

	// The cast picks the XmlTextReader overload, since a bare null would match the string one as
	// well.
	Assert.Throws<Exception>(() => new LaxVotableParser((XmlTextReader) null));
	// A TR with no FIELD before it throws from readToNextTable during construction.
	Assert.Throws<Exception>(() => ParseString("<VOTABLE><TABLE><TR><TD>1</TD></TR></TABLE></VOTABLE>"));
    }

    [Test]
    public void TestTypeNames()
    {
	LaxVotableParser p = new LaxVotableParser();
	Assert.AreEqual(dataType.doubleComplex, p.getDataType("DoubleComplex"));
	Assert.AreEqual(dataType.@float, p.getDataType("Single"));
	// An unknown name and null both fall back to char.
	Assert.AreEqual(dataType.@char, p.getDataType("decimal"));
	Assert.AreEqual(dataType.@char, p.getDataType(null));
	Assert.AreEqual(SqlDbType.Real, LaxVotableParser.GetSqlDBType(dataType.@float));
	Assert.AreEqual(SqlDbType.Float, LaxVotableParser.GetSqlDBType(dataType.@double));
	Assert.AreEqual(SqlDbType.VarChar, LaxVotableParser.GetSqlDBType(dataType.floatComplex));
	Assert.AreEqual(SqlDbType.TinyInt, LaxVotableParser.GetSqlDBType(dataType.unsignedByte));
    }

    [Test]
    public void TestHttp()
    {
	// Port 0 lets the system pick a free port, which is read back from LocalEndpoint.
	TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
	listener.Start();
	// Accepts one connection, reads the request once without parsing it, and answers with HTTP/1.0
	// and no Content-Length. Disposing the client closes the socket, which marks the end of the
	// body.
	Task.Run(() => {
	    using ( TcpClient client = listener.AcceptTcpClient() )
	    {
		NetworkStream ns = client.GetStream();
		ns.Read(new byte[4096], 0, 4096);
		byte[] reply = System.Text.Encoding.UTF8.GetBytes("HTTP/1.0 200 OK\r\nContent-Type: text/xml\r\n\r\n"
		    + System.IO.File.ReadAllText("../java_votable.xml"));
		ns.Write(reply, 0, reply.Length);
	    }
	});
	// "Http" in mixed case checks the case-insensitive prefix test. The constructor returns only
	// after reading the fields, so stopping the listener afterwards does not cut the reply.
	LaxVotableParser p = new LaxVotableParser("Http://127.0.0.1:" + ((IPEndPoint) listener.LocalEndpoint).Port + "/votable");
	listener.Stop();
	Assert.AreEqual("title", p.fields[0].name);
	Assert.AreEqual("Java and the Virtual Observatory", p.getNextRow()[0]);
    }
}

[TestFixture]
public class TestLoadTable
{
    /// <summary>
    /// loadTable through System.Data.SqlClient into the SQL Server stand-in of stubs/SqlServer: two
    /// loads into one table (the second appends), then one in a committed transaction.
    /// </summary>
    [Test]
    public void TestLoadTableStandIn()
    {
	string file = System.IO.Path.GetTempFileName();
	// The returned listener's port goes into the connection string; the temporary file is later
	// opened with Microsoft.Data.Sqlite to check what arrived.
	TcpListener server = SqlServerStandIn.Start(0, file);
	// Pooling=false makes Dispose close the physical connection rather than return it to a pool.
	string connstr = "Data Source=127.0.0.1," + ((IPEndPoint) server.LocalEndpoint).Port + ";User ID=u;Password=p;Pooling=false";
	using ( SqlConnection conn = new SqlConnection(connstr) )
	{
	    conn.Open();
	    SqlCommand command = new SqlCommand();
	    command.Connection = conn;
	    new LaxVotableParser("../abell.xml").loadTable("abell", command);
	    // The second CREATE TABLE fails because abell exists, so its rows are appended: 4 rows
	    // loaded twice give the 8 counted below.
	    new LaxVotableParser("../abell.xml").loadTable("abell", command);
	    // loadTable copies this transaction onto both of its commands; the rows count only after
	    // Commit.
	    command.Transaction = conn.BeginTransaction();
	    new LaxVotableParser("../abell.xml").loadTable("abell_tx", command);
	    command.Transaction.Commit();
	}
	server.Stop();

	using ( SqliteConnection db = new SqliteConnection("Data Source=" + file) )
	{
	    db.Open();
	    SqliteCommand q = db.CreateCommand();
	    q.CommandText = "select * from abell";
	    LaxVotableParser p = null;
	    int n = 0;
	    using ( SqliteDataReader r = q.ExecuteReader() )
		for ( ; r.Read(); n++ )
		{
		    // The parser restarts when it runs out, so rows 5 to 8 are compared against the file's
		    // rows again.
		    if ( p == null || !p.hasNext ) p = new LaxVotableParser("../abell.xml");
		    string[] row = p.getNextRow();
		    for ( int i = 0; i < row.Length; i++ )
			Assert.AreEqual(row[i], Convert.ToString(r.GetValue(i), CultureInfo.InvariantCulture));
		}
	    Assert.AreEqual(8, n);
	    q.CommandText = "select count(*) from abell_tx";
	    // SQLite returns count(*) as a long, hence 4L.
	    Assert.AreEqual(4L, q.ExecuteScalar());
	}
	System.IO.File.Delete(file);
    }
}

[TestFixture]
public class TestVOTableUtil 
{
    private const double dDouble = 12345678.987654 ;
    private const string dString = "string here";
    private const int dInt = 234234234;
    private const ulong dUlong = 3333333333333333333;
    private const float dFloat = 123123.125F;
    public  char[] dChars = "abc".ToCharArray();
    public TestVOTableUtil() {
    }
    private DataSet GetPhotoObj( ) 
    {        
        string connstr = "Initial Catalog=bestdr1; Data Source=sqlhost.example; User ID=test; Password=<password>";
	SqlCommand command
	    = new SqlCommand("select top 2 ra from photoObj",new SqlConnection(connstr));
        command.Connection.Open();
        SqlDataAdapter adapter = new SqlDataAdapter();
        adapter.SelectCommand = command;        
        DataSet ds = new DataSet();
        adapter.Fill(ds);       
	command.Connection.Close();
	return ds;
    }
    /// <summary>
    /// One row across four columns typed double, string, int and ulong.
    /// </summary>
    private DataSet MakeBigDataSet()
    {
	DataTable table = new DataTable("TesTable");
	DataColumn col;

	col = table.Columns.Add();
	col.ColumnName = "col1";
	col.DataType = typeof(double);

	col = table.Columns.Add();
	col.ColumnName = "col2";
	col.DataType = typeof(string);

	col = table.Columns.Add();
	col.ColumnName = "col3";
	col.DataType = typeof(int);

	col = table.Columns.Add();
	col.ColumnName = "col4";
	col.DataType = typeof(ulong);

	DataRow row = table.NewRow();
	row[0] = dDouble;
	row[1] = dString;
	row[2] = dInt;
	row[3] = dUlong;
	table.Rows.Add(row);
    
	DataSet ds = new DataSet();
	ds.Tables.Add(table);
	return ds;
    
    }
    private DataSet MakeDataSet(object o)
    {
	DataTable table = new DataTable("TesTable");
	DataColumn col;

	col = table.Columns.Add();
	col.ColumnName = "col1";
	// The column type is the value's runtime type; a boxed int gives Int32.
	col.DataType = o.GetType();
    
	DataRow row = table.NewRow();
	row[0] = o;
	table.Rows.Add(row);
    
	DataSet ds = new DataSet();
	ds.Tables.Add(table);
	return ds;
    
    }
    [Test]
    public void TestDataSet2VOTable() 
    {
	DataSet ds = MakeBigDataSet();
	VOTABLE vot =  VOTableUtil.DataSet2VOTable(ds);

	// DataSet2VOTable must put the first DataTable into the first TABLE of the first RESOURCE as
	// TABLEDATA.
	TR[] trs =  ((TABLEDATA) vot.RESOURCE[0].TABLE[0].DATA.Item).TR;
	bool ok = false;

	// Values are compared exactly after parsing, so each cell's text must carry the full value.
	if ( double.Parse(trs[0].TD[0].Text[0]) == dDouble  &&
	     trs[0].TD[1].Text[0].CompareTo(dString) == 0   &&
	     int.Parse(trs[0].TD[2].Text[0]) == dInt        &&
	     ulong.Parse(trs[0].TD[3].Text[0]) == dUlong
	     ) ok = true;
	Assertion.Assert(ok);
    }
    [Test]
    public void TestDouble() 
    {
	DataSet ds = MakeDataSet(dDouble);
	VOTABLE vot =  VOTableUtil.DataSet2VOTable(ds);
	TR[] trs = ((TABLEDATA) vot.RESOURCE[0].TABLE[0].DATA.Item).TR;
	Assertion.AssertEquals( double.Parse(trs[0].TD[0].Text[0]),dDouble);


    }
    [Test]
    public void TestString()
    {
	DataSet ds = MakeDataSet(dString);
	VOTABLE vot =  VOTableUtil.DataSet2VOTable(ds);
	TR[] trs = ((TABLEDATA) vot.RESOURCE[0].TABLE[0].DATA.Item).TR;
	Assertion.AssertEquals( trs[0].TD[0].Text[0],dString);
    }
    [Test]
    public void TestInt()
    {
	DataSet ds = MakeDataSet(dInt);
	VOTABLE vot =  VOTableUtil.DataSet2VOTable(ds);
	TR[] trs = ((TABLEDATA) vot.RESOURCE[0].TABLE[0].DATA.Item).TR;
	Assertion.AssertEquals( int.Parse(trs[0].TD[0].Text[0]),dInt);
    }
    [Test]
    public void TestUlong()
    {
	DataSet ds = MakeDataSet(dUlong);
	VOTABLE vot =  VOTableUtil.DataSet2VOTable(ds);
	TR[] trs = ((TABLEDATA) vot.RESOURCE[0].TABLE[0].DATA.Item).TR;
	Assertion.AssertEquals( ulong.Parse(trs[0].TD[0].Text[0]),dUlong);
    }
    [Test]
    public void TestFloat()
    {
	DataSet ds = MakeDataSet(dFloat);
	VOTABLE vot =  VOTableUtil.DataSet2VOTable(ds);
	TR[] trs = ((TABLEDATA) vot.RESOURCE[0].TABLE[0].DATA.Item).TR;
	Assertion.AssertEquals( float.Parse(trs[0].TD[0].Text[0]),dFloat);
    }
    /// <summary>
    /// Runs the conversion tests without NUnit, in a fixed order; the first failure ends the run.
    /// </summary>
    public static void Main()
    {

	TestVOTableUtil inst = new TestVOTableUtil();
	inst.TestDouble();
	inst.TestString();
	inst.TestInt();
	inst.TestUlong();
	inst.TestFloat();
	inst.TestDataSet2VOTable();
    }
    [Test]
    public void TestTABLEDATASerializer()
    {
	// Only checks that an XmlSerializer can be built for TABLEDATA; building one fails when the
	// mapping attributes are invalid.
	XmlSerializer s1 =
	    new XmlSerializer(typeof(TABLEDATA));

    }

    [Test]
    public void TestSerialize()
    {
	DataSet ds = MakeBigDataSet();

	VOTABLE vot = VOTableUtil.DataSet2VOTable(ds);
	TR[] trs = ((TABLEDATA) vot.RESOURCE[0].TABLE[0].DATA.Item).TR;

	XmlSerializer s1 = new XmlSerializer(typeof(VOTABLE));
        // A fixed name in the temporary directory, overwritten on each run.
        String xmlfile = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "vottest.xml");
        XmlTextWriter writer =
                                 new XmlTextWriter(xmlfile,System.Text.Encoding.UTF8);
        s1.Serialize(writer, vot);
        writer.Close();

	XmlReader reader = new XmlTextReader(xmlfile);
        VOTABLE newvot = (VOTABLE) s1.Deserialize(reader);
	reader.Close();

	TR[]  newtrs = ((TABLEDATA) newvot.RESOURCE[0].TABLE[0].DATA.Item).TR;

	// Compares the first text node of each cell by position, before and after the round trip.
	for ( int i =0; i < trs.Length; i++ ) 
	{
	    for ( int j =0; j < trs[i].TD.Length;j++ ) 
	    Assertion.AssertEquals(" Desearialized data does not macth \n" +
		trs[i].TD[j].Text[0] + ":" +
		newtrs[i].TD[j].Text[0] , 
		trs[i].TD[j].Text[0] , 
		newtrs[i].TD[j].Text[0] );
	}
    }
    [Test]
    public void TestSerTABLEDATA() 
    {
	// Same check as TestTABLEDATASerializer: the serializer for TABLEDATA must build.
	XmlSerializer s1 = new XmlSerializer(typeof(TABLEDATA));
    
    }
}
}
