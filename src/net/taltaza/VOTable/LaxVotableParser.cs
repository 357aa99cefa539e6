/*
 * Reads VOTable XML forward-only and laxly: element and attribute names are matched
 * case-insensitively by local name, and the nesting of RESOURCE, DATA and TABLEDATA is not
 * checked. A reader constructor calls init, which fills two shared lookup tables and runs
 * readToNextTable to collect the FIELD descriptions up to the first TR. Each getNextRow call then
 * returns one row's cell texts and stops at the next TR or TABLE start tag. When a TABLE start
 * ends the rows, hasNextTable is set, and the caller must call readToNextTable before more rows
 * can be read. readAsDataSet and loadTable drain rows through getNextRow into DataTables or a SQL
 * Server table.
 */
using System;
using System.Xml;
using System.IO;
using System.Collections;
using System.Data;
using System.Data.SqlClient;

namespace net.taltaza.VOTable
{

public class LaxVotableParser
{
	/// <summary>
	/// Static and shared by every instance: upper-cased element and attribute names mapped to the
	/// int codes below.
	/// </summary>
	static Hashtable nodes = null;
	static Hashtable dtypes = null;

	/// <summary>
	/// True while the reader sits just past a TR start tag whose cells have not yet been returned.
	/// </summary>
	public bool    hasNext = false;
	/// <summary>
	/// Set when getNextRow meets a TABLE start tag; readToNextTable clears it.
	/// </summary>
	public bool    hasNextTable = false;
	public string  tableName = "";
	public string  tableID = "";
	/// <summary>
	/// Counts rows returned by getNextRow since construction, across tables; readAsDataSet uses it
	/// in its error message.
	/// </summary>
	public int     count = 0;
	/// <summary>
	/// Column descriptions of the current table, replaced by each readToNextTable call.
	/// </summary>
	public FIELD[] fields = null;


	protected XmlReader xr = null;

	/// <summary>
	/// Codes start at 1 because 0 stands for a name not found in nodes, which every switch sends to
	/// default.
	/// </summary>
	public const int FIELD =1;
	public const int TR=2;
	public const int TD=3;
	public const int TABLE=4;
	public const int DESCRIPTION=5;
	public const int NAME=6;
	public const int DATATYPE=7;
	public const int UCD=8;
	public const int ID=9;

	protected void setupNodes()
	{
	    // Once the shared table exists, every later instance reuses it.
	    if ( LaxVotableParser.nodes != null ) return;

	    // Filled in a local and published only when full, so that a parser built at the same time on
	    // another thread never sees a half-filled table.
	    Hashtable nodes = new Hashtable();
	    nodes.Add("FIELD",FIELD);
	    nodes.Add("TR",TR);
	    nodes.Add("TD",TD);
	    nodes.Add("TABLE",TABLE);
	    nodes.Add("DESCRIPTION",DESCRIPTION);
	    nodes.Add("NAME",NAME);
	    nodes.Add("DATATYPE",DATATYPE);
	    nodes.Add("UCD",UCD);
	    nodes.Add("ID",ID);
	    LaxVotableParser.nodes = nodes;
	}
	protected void setupDtypes()
	{
	    if ( LaxVotableParser.dtypes != null ) return;

	    // Keys are lower-case because getDataType lowers its input. "single" maps to the same
	    // value as "float". Published when full, as in setupNodes.
	    Hashtable dtypes = new Hashtable();
	    dtypes.Add("unsignedbyte",dataType.unsignedByte);
	    dtypes.Add("short"       ,dataType.@short);
	    dtypes.Add("int"         ,dataType.@int);
	    dtypes.Add("long"        ,dataType.@long);
	    dtypes.Add("single"      ,dataType.@float);
	    dtypes.Add("char"        ,dataType.@char);
	    dtypes.Add("unicodechar" ,dataType.unicodeChar);
	    dtypes.Add("float"       ,dataType.@float);
	    dtypes.Add("double"      ,dataType.@double);
	    dtypes.Add("boolean"     ,dataType.boolean);
	    dtypes.Add("bit"         ,dataType.bit);
	    dtypes.Add("doublecomplex",dataType.doubleComplex);
	    dtypes.Add("floatcomplex",dataType.floatComplex);
	    LaxVotableParser.dtypes = dtypes;
	}

    /// <summary>
    /// Fills the shared tables without a reader, which is enough for getDataType; the reading
    /// methods need xr and so need a reader constructor.
    /// </summary>
    public LaxVotableParser() 
    {
        setupNodes();
        setupDtypes();
    }

	public LaxVotableParser(string filename) 
	{
	    if ( filename.ToUpper().StartsWith("HTTP") ) 
	    {
	        xr =  new XmlTextReader(filename);
	    } else 
	    {
		StreamReader sr = new StreamReader(filename);
		xr =  new XmlTextReader(sr);
	    }
		
		// Reads through to the first row, so construction throws when no FIELD comes before the
		// first TR.
		init();
	}
	public LaxVotableParser(XmlTextReader inp) 
	{
	    if ( inp == null ) throw new Exception("A null readser has been passed");
	    xr = inp;

	    init();

	}

	/// <summary>
	/// The lookup tables must exist before readToNextTable, which looks names up in nodes.
	/// </summary>
	protected void init() 
	{
	    setupNodes();
	    setupDtypes();
	    readToNextTable();
	}

	public void readToNextTable() 
	{
	    hasNextTable = false;
	    // A fresh list per call, so fields never mixes columns from two tables.
	    ArrayList fl = new ArrayList();
	    FIELD     curField = null;
	    bool      done = true;
	    // The done check comes before the Read, so the reader stays on the TR start tag.
	    while ( done && xr.Read() ) 
	    {
		if ( xr.NodeType == XmlNodeType.Element ) 
		{
		    string nodename = xr.LocalName.ToUpper();
		    int id = 0;
		    try 
		    {
			// An unknown name makes the Hashtable return null; unboxing null throws, the catch
			// leaves id at 0, and the switch falls to default. Example: VOTABLE or DATA gives 0
			// and is skipped.
			id =  (int ) nodes[nodename];
		    } catch (Exception ex) 
		    {
		    	ex = ex;
		    }
		    switch(id)
		    {
			case TABLE : // <--- read the table attributes from the xml
			    handleTable();
			    break;
			case FIELD : // <--- read the field from the xml
			    curField =  handleField();
			    // FIELDs are taken wherever they appear before the first TR, in document order.
			    fl.Add(curField);
			    break;
			case TR : // <--- abort
			    done = false;
			    hasNext = true;
			    break;
			default:
			    break;
		    }
		}
	    }
	    // Also reached when the document ends with no TR, as long as no FIELD was seen.
	    if ( fl.Count == 0 ) throw new Exception( " did not find any field definitions ");
	    fields = (FIELD[]) fl.ToArray(typeof(FIELD));


	}
	/// <summary>
	/// Returns one cell per field, in document order: the text of the n-th TD goes to slot n, and
	/// text outside a TD is skipped. A row with more TDs than fields throws IndexOutOfRange. Cells
	/// never filled, such as an empty TD, stay null.
	/// </summary>
	public string[] getNextRow() 
	{
	    if ( !hasNext ) 
	    {
		throw new Exception("No More Rows");
	    }

	    bool done = true;
	    string [] ret = new string[fields.Length];

	    // Cleared first, so if the document ends without another TR or TABLE, the caller sees no
	    // more rows.
	    hasNext = false;
	    int ctr = 0;
	    int cell = -1;
	    while ( done && xr.Read() ) 
	    {
		string nodename = xr.LocalName.ToUpper();
		// Only text seen after a TD start, and before any end tag, counts as a cell.
		if ( xr.NodeType == XmlNodeType.Text && cell >= 0 ) 
		{
		    ret[cell] =  xr.Value;
		}
		// Any end tag closes the cell, so text between rows or after the last TD is dropped.
		if ( xr.NodeType == XmlNodeType.EndElement ) cell = -1;
		if ( xr.NodeType == XmlNodeType.Element) 
		{
			int id = 0 ;
			try 
			{
			    id = (int ) nodes[nodename];
			} catch (Exception ex) 
			{
			    ex = ex;
			}
			switch(id)
			{
			    case TD : // <--- the next cell
				// The first TD gives cell 0 and makes ctr 1; the second gives cell 1.
				cell = ctr++;
				break;
			    case TR : // <--- go to the next row
				done = false;
				hasNext = true;
				break;
			    case TABLE : // <--- abort
				done = false;
				hasNext = false;
				hasNextTable = true;
				// Reads the new table's attributes at once, so tableName and tableID already
				// describe the next table while fields still describe the old one until
				// readToNextTable.
				handleTable();
				break;
			    default:
				break;
			}

		}
	    }
	    count++;
	    return ret;

	
	}
	public void handleTable() 
	{
	    // Walks the current element's attributes; only ID and NAME are kept, in any letter case.
	    // The next Read continues after the element.
	    while ( xr.MoveToNextAttribute() ) 
	    {
		string nodename = xr.LocalName.ToUpper();
		int id = 0;
		try 
		{
		    id = (int) nodes[nodename];
		} catch (Exception ex) 
		{
		    ex = ex;
		}
		switch ( id) 
		{
		    case ID:
			tableID = xr.Value;
			break;
		    case NAME:
			tableName = xr.Value;
		    break;
		}
	    }
	}
	public FIELD handleField() 
	{

	    FIELD ret = new FIELD();
	    // Attributes other than ID, UCD, NAME and DATATYPE are ignored, arraysize included; a
	    // FIELD with no datatype keeps dataType's default, boolean.
	    while ( xr.MoveToNextAttribute() ) 
	    {
		string nodename = xr.LocalName.ToUpper();
		int id = 0;
		try
		{ 
		    id = (int) nodes[nodename];
		} catch (Exception ex ) 
		{
		    ex = ex;
		}
		switch ( id) 
		{
		    case ID:
			ret.ID = xr.Value;
			break;
		    case UCD:
			ret.ucd = xr.Value;
			break;
		    case NAME:
			ret.name = xr.Value;
			break;
		    case DATATYPE:
			ret.datatype = getDataType(xr.Value);
			break;
		}
	    }
	    return ret;
	}

	public dataType getDataType(string s) 
	{
	    dataType dt = dataType.@char;
	    try 
	    {
		// Example: "DoubleComplex" is lowered to "doublecomplex" and gives doubleComplex. An
		// unknown name unboxes a null and throws, a null s throws in ToLower, and both leave char.
		dt = (dataType) dtypes[s.ToLower()];
	    } catch {}
	    return dt;
	}
	public DataSet readAsDataSet() 
	{
	    return readAsDataSet(true);
	}
	/// <summary>
	/// With firstOnly true, only the current table is read and hasNextTable is left set, so a
	/// caller can call readToNextTable and then readAsDataSet again for the next table.
	/// </summary>
	public DataSet readAsDataSet(bool firstOnly) 
	{
	    DataSet ret = new DataSet();

	    Hashtable type = VOTableUtil.getdataTypeTableReverse();

	    bool more = true;
	    while ( more ) 
	    {
		DataTable dt = new DataTable();
		dt.TableName = tableName;
		for ( int i = 0; i < fields.Length; i++ ) 
		{
		    DataColumn dc = new DataColumn();
		    dc.ColumnName = fields[i].name;
		    // Column types come from VOTableUtil's reverse table, keyed by dataType.
		    dc.DataType = type[fields[i].datatype] as Type;
		    dt.Columns.Add(dc);
		}

		string[] r = null;
		while ( hasNext)
		{
		    r = getNextRow(); 
		    DataRow dr = dt.NewRow();
		    try 
		    {

		    for ( int i = 0; i < r.Length; i++ ) 
		    {
			if ( r != null && r[i] != null )
			dr[i] =  r[i];

		    }
		    dt.Rows.Add(dr);
		    } catch ( Exception ex ) 
		    {
			Console.Error.WriteLine(" Got exception on row " + count +" :" + ex);
		    }
		    

		}
		ret.Tables.Add(dt);
		more = (hasNextTable && !firstOnly);
		if ( more ) readToNextTable();
	    }

	    return ret;

	}

	public void loadTable(string tableName, SqlCommand command) 
	{
	    // Both commands share the connection and any transaction of command; command's own text is
	    // not used.
	    SqlCommand c1 = new SqlCommand();
	    SqlCommand c2 = new SqlCommand();

	    if ( command.Transaction != null )
        	{
        	    c1.Transaction = command.Transaction;
        	    c2.Transaction = command.Transaction;
        	}
	    c1.Connection = command.Connection;
	    c2.Connection = command.Connection;


	    string quotedTableName = QuoteTableName(tableName);
	    string theSql = "CREATE TABLE " + quotedTableName + " (";


	    int numFields = fields.Length;
	    int i = 0;
	    for( i = 0; i < numFields; i ++ ) 
	    {
		String theFieldName = fields[i].name;

		// A column takes its name from the FIELD name, or from its ID when the name is null or
		// empty.
		if ( theFieldName == null || theFieldName.Length == 0 ) 
		    theFieldName = fields[i].ID;

		// Text columns get (max): declared with no length, SQL Server would give them length one.
		SqlDbType st = GetSqlDBType(fields[i].datatype);
		theSql += "[" + (theFieldName == null ? "" : theFieldName.Replace("]", "]]")) + "] " 
		    +  st.ToString() + (st == SqlDbType.VarChar || st == SqlDbType.NVarChar ? "(max)" : "");
		
		if(i < numFields - 1)
		    theSql += ",";
	    }

	    theSql+= ")";

	    c1.CommandText = theSql;

	    try 
	    {
		c1.ExecuteNonQuery();
	    } catch (SqlException ex) when (ex.Number == 2714) // the table exists: the rows are appended
	    {
		ex = ex;
	    }
	    theSql = "";
	    string [] r = null;
	    // Only the rest of the current table is loaded, since getNextRow stops at the next TABLE.
	    while ( hasNext)
	    {
		    r = getNextRow();
		    theSql = theSql + "insert into " + quotedTableName + " values(";
		    c2.Parameters.Clear();
		    for ( int j = 0; j < fields.Length; j++ ) 
		    {
			string paramName = "@p" + j;
			theSql += paramName;
			// Values go as string parameters, so SQL Server converts them to the column types; a
			// null cell is sent as DBNull. With three fields the text is "insert into [t]
			// values(@p0,@p1,@p2) ".
			c2.Parameters.AddWithValue(paramName, r[j] == null ? (object) DBNull.Value : r[j]);

			if(j < fields.Length- 1)
    			    theSql += ",";
		    }
		    theSql += ") ";
		    c2.CommandText = theSql;
		    c2.ExecuteNonQuery();
		    theSql = "";

	    }
	}

	/// <summary>
	/// Brackets each dot-separated part and doubles any ], so "dbo.my]t" becomes "[dbo].[my]]t]"; a
	/// null name gives "[]".
	/// </summary>
	private static string QuoteTableName(string name)
	{
	    if ( name == null ) return "[]";
	    string[] parts = name.Split('.');
	    for ( int k = 0; k < parts.Length; k++ )
		parts[k] = "[" + parts[k].Replace("]", "]]") + "]";
	    return string.Join(".", parts);
	}

	public static SqlDbType GetSqlDBType(dataType t)
    	{
	    // Switches on the lower-cased enum name. Every named member of dataType has a case, so
	    // only a value outside them reaches the throw. float gives the 4-byte Real, and double
	    // gives Float.
	    string stringtocheck = t.ToString().ToLower();
	   
	    switch (stringtocheck)
	    {
        	case "unsignedbyte":
	            return SqlDbType.TinyInt;
        	case "short":
	            return SqlDbType.SmallInt;
        	case "int":
	            return SqlDbType.Int;
        	case "long":
	            return SqlDbType.BigInt;
        	case "single":
	            return SqlDbType.Float;
        	case "char":
		case "doublecomplex":
		case "floatcomplex":
	            return SqlDbType.VarChar;
        	case "unicodechar":
	            return SqlDbType.NVarChar;
        	case "float":
	            return SqlDbType.Real;
        	case "double":
	            return SqlDbType.Float;
        	case "boolean":
	            return SqlDbType.Bit;
        	case "bit":
	            return SqlDbType.Bit;
    	    }
	    throw new Exception( "couldn't find type " + t);
    	}

}
}
