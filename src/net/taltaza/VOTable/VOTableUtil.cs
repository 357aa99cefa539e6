using System;
using System.Collections;
using System.Data;
using System.Globalization;

namespace net.taltaza.VOTable
{

/// <summary>
/// Conversions between DataSets and VOTABLE objects, the maps between VOTable and .NET types, and
/// the x, y, z unit vector from ra and dec.
/// </summary>
public class VOTableUtil
{
	/// <summary>
	/// dataType to System.Type; every dataType is a key. Complex values are kept as text.
	/// </summary>
	public static Hashtable getdataTypeTableReverse()
	{
	    Hashtable ret = new Hashtable();
	    ret.Add(dataType.boolean      ,typeof(System.Boolean));
	    ret.Add(dataType.bit          ,typeof(System.Boolean));
	    ret.Add(dataType.unsignedByte ,typeof(System.Byte));
	    ret.Add(dataType.@short       ,typeof(System.Int16));
	    ret.Add(dataType.@int         ,typeof(System.Int32));
	    ret.Add(dataType.@long        ,typeof(System.Int64));
	    ret.Add(dataType.@char        ,typeof(System.String));
	    ret.Add(dataType.unicodeChar  ,typeof(System.String));
	    ret.Add(dataType.@float       ,typeof(System.Single));
	    ret.Add(dataType.@double      ,typeof(System.Double));
	    ret.Add(dataType.floatComplex ,typeof(System.String));
	    ret.Add(dataType.doubleComplex,typeof(System.String));
	    return ret;
	}

	/// <summary>
	/// System.Type to dataType. Types not in it are written as char.
	/// </summary>
	public static Hashtable getdataTypeTable()
	{
	    Hashtable ret = new Hashtable();
	    ret.Add(typeof(System.Boolean),dataType.boolean);
	    ret.Add(typeof(System.Byte)   ,dataType.unsignedByte);
	    ret.Add(typeof(System.Int16)  ,dataType.@short);
	    ret.Add(typeof(System.Int32)  ,dataType.@int);
	    ret.Add(typeof(System.Int64)  ,dataType.@long);
	    ret.Add(typeof(System.String) ,dataType.@char);
	    ret.Add(typeof(System.Single) ,dataType.@float);
	    ret.Add(typeof(System.Double) ,dataType.@double);
	    return ret;
	}

	/// <summary>
	/// One RESOURCE with a TABLE per DataTable, in order. Every cell is written as invariant-culture
	/// text.
	/// </summary>
	public static VOTABLE DataSet2VOTable(DataSet ds)
	{
	    Hashtable types = getdataTypeTable();
	    VOTABLE vot = new VOTABLE();
	    vot.version = VOTABLEVersion.Item11;
	    vot.versionSpecified = true;
	    RESOURCE res = new RESOURCE();
	    vot.RESOURCE = new RESOURCE[] { res };
	    res.TABLE = new TABLE[ds.Tables.Count];

	    for ( int t = 0; t < ds.Tables.Count; t++ )
	    {
		DataTable dt = ds.Tables[t];
		TABLE table = new TABLE();
		table.name = dt.TableName;
		table.FIELD = new FIELD[dt.Columns.Count];
		for ( int i = 0; i < dt.Columns.Count; i++ )
		{
		    FIELD f = new FIELD();
		    f.name = dt.Columns[i].ColumnName;
		    object dtype = types[dt.Columns[i].DataType];
		    f.datatype = dtype == null ? dataType.@char : (dataType) dtype;
		    if ( f.datatype == dataType.@char ) f.arraysize = "*";
		    table.FIELD[i] = f;
		}

		TABLEDATA data = new TABLEDATA();
		data.TR = new TR[dt.Rows.Count];
		for ( int r = 0; r < dt.Rows.Count; r++ )
		{
		    TR tr = new TR();
		    tr.TD = new TD[dt.Columns.Count];
		    for ( int i = 0; i < dt.Columns.Count; i++ )
		    {
			TD td = new TD();
			td.Text = new string[] { Convert.ToString(dt.Rows[r][i], CultureInfo.InvariantCulture) };
			tr.TD[i] = td;
		    }
		    data.TR[r] = tr;
		}
		table.DATA = new DATA();
		table.DATA.Item = data;
		res.TABLE[t] = table;
	    }
	    return vot;
	}

	/// <summary>
	/// Adds double columns x, y and z holding the unit vector of each row's ra and dec (degrees).
	/// </summary>
	public static void makeXYZ(DataTable dt)
	{
	    dt.Columns.Add("x", typeof(double));
	    dt.Columns.Add("y", typeof(double));
	    dt.Columns.Add("z", typeof(double));
	    foreach ( DataRow row in dt.Rows )
	    {
		double ra  = Convert.ToDouble(row["ra"])  * Math.PI / 180.0;
		double dec = Convert.ToDouble(row["dec"]) * Math.PI / 180.0;
		row["x"] = Math.Cos(dec) * Math.Cos(ra);
		row["y"] = Math.Cos(dec) * Math.Sin(ra);
		row["z"] = Math.Sin(dec);
	    }
	}
}
}
