using System;
using System.Data;
using System.Data.SqlClient;
using net.taltaza.VOTable;

/// <summary>
/// dotnet run --project example -- &lt;VOTable file or http URL&gt; [&lt;connection string&gt; &lt;table name&gt;]
/// Prints every table; with the two more arguments, also loads the first table into SQL Server.
/// </summary>
public class Example
{
    public static void Main(string[] args)
    {
	DataSet ds = new LaxVotableParser(args[0]).readAsDataSet(false);
	foreach ( DataTable dt in ds.Tables )
	{
	    Console.WriteLine(dt.TableName);
	    string[] columns = new string[dt.Columns.Count];
	    for ( int i = 0; i < columns.Length; i++ )
		columns[i] = dt.Columns[i].ColumnName + " (" + dt.Columns[i].DataType.Name + ")";
	    Console.WriteLine(string.Join("\t", columns));
	    foreach ( DataRow row in dt.Rows )
		Console.WriteLine(string.Join("\t", row.ItemArray));
	}
	if ( args.Length < 3 ) return;

	using ( SqlConnection conn = new SqlConnection(args[1]) )
	{
	    conn.Open();
	    SqlCommand command = new SqlCommand();
	    command.Connection = conn;
	    LaxVotableParser p = new LaxVotableParser(args[0]);
	    p.loadTable(args[2], command);
	    Console.WriteLine(p.count + " rows loaded into " + args[2]);
	}
    }
}
