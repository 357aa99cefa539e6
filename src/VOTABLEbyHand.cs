/*
 * Defines the classes and enums that XmlSerializer maps onto a VOTable document. A VOTABLE root
 * holds DESCRIPTION, DEFINITIONS, INFO and RESOURCE items; each RESOURCE holds TABLEs, and each
 * TABLE pairs its FIELD column descriptions with one DATA element. DATA carries at most one of
 * TABLEDATA, FITS or BINARY: TABLEDATA nests TR rows of TD cells, while FITS and BINARY point to a
 * STREAM. Serialization attributes decide which members become XML attributes, child elements or
 * text. The *Specified flags and the DefaultValue settings decide whether optional attributes are
 * written at all. LaxVotableParser also fills FIELD and dataType directly, without XmlSerializer.
 */
using System;
using System.Xml;
using System.Xml.Serialization;
using System.ComponentModel;

/// <summary>
/// Root element. Every class and enum here carries the same XML namespace, so XmlSerializer only
/// binds elements in that namespace, while LaxVotableParser matches on LocalName and ignores it.
/// </summary>
[System.Xml.Serialization.XmlTypeAttribute(Namespace="http://vizier.u-strasbg.fr/xml/VOTable-1.1.xsd")]
[System.Xml.Serialization.XmlRootAttribute(Namespace="http://vizier.u-strasbg.fr/xml/VOTable-1.1.xsd", IsNullable=false)]
public class VOTABLE {
    
    /// <summary>
    /// Has no serialization attribute, so it is written as a child element named DESCRIPTION, with
    /// its content held by anyTEXT.
    /// </summary>
    public anyTEXT DESCRIPTION;
    
    /// <summary>
    /// The two XmlArrayItem attributes make this a DEFINITIONS wrapper element whose children are
    /// COOSYS or PARAM, chosen by runtime type on write and by element name on read; an object of
    /// any other type can't be written.
    /// </summary>
    [System.Xml.Serialization.XmlArrayItemAttribute(typeof(COOSYS), IsNullable=false)]
    [System.Xml.Serialization.XmlArrayItemAttribute(typeof(PARAM), IsNullable=false)]
    public object[] DEFINITIONS;
    
    /// <summary>
    /// XmlElement on an array writes one INFO element per item directly under VOTABLE, with no
    /// wrapper; a null array writes nothing.
    /// </summary>
    [System.Xml.Serialization.XmlElementAttribute("INFO")]
    public INFO[] INFO;
    
    [System.Xml.Serialization.XmlElementAttribute("RESOURCE")]
    public RESOURCE[] RESOURCE;
    
    [System.Xml.Serialization.XmlAttributeAttribute(DataType="ID")]
    public string ID;
    
    [System.Xml.Serialization.XmlAttributeAttribute()]
    public VOTABLEVersion version;
    
    /// <summary>
    /// Standard XmlSerializer pairing: version is written only while this is true, and reading sets
    /// it when the attribute is present. A VOTABLE with version set to Item11 but this flag false
    /// writes no version attribute.
    /// </summary>
    [System.Xml.Serialization.XmlIgnoreAttribute()]
    public bool versionSpecified;
}

[System.Xml.Serialization.XmlTypeAttribute(Namespace="http://vizier.u-strasbg.fr/xml/VOTable-1.1.xsd")]
[System.Xml.Serialization.XmlRootAttribute("DESCRIPTION", Namespace="http://vizier.u-strasbg.fr/xml/VOTable-1.1.xsd", IsNullable=false)]
public class anyTEXT {
    
    /// <summary>
    /// XmlText together with XmlAnyElement keeps text nodes and child elements of any name as
    /// XmlNodes in document order, so mixed content survives a round trip.
    /// </summary>
    [System.Xml.Serialization.XmlTextAttribute()]
    [System.Xml.Serialization.XmlAnyElementAttribute()]
    public System.Xml.XmlNode[] Any;
}

[System.Xml.Serialization.XmlTypeAttribute(Namespace="http://vizier.u-strasbg.fr/xml/VOTable-1.1.xsd")]
[System.Xml.Serialization.XmlRootAttribute(Namespace="http://vizier.u-strasbg.fr/xml/VOTable-1.1.xsd", IsNullable=false)]
public class FITS {
    
    public STREAM STREAM;
    
    /// <summary>
    /// Kept as a string, so the value is written as given; DataType only names the schema type.
    /// </summary>
    [System.Xml.Serialization.XmlAttributeAttribute(DataType="positiveInteger")]
    public string extnum;
}

[System.Xml.Serialization.XmlTypeAttribute(Namespace="http://vizier.u-strasbg.fr/xml/VOTable-1.1.xsd")]
[System.Xml.Serialization.XmlRootAttribute(Namespace="http://vizier.u-strasbg.fr/xml/VOTable-1.1.xsd", IsNullable=false)]
public class STREAM {
    
    [System.Xml.Serialization.XmlAttributeAttribute(DataType="anyURI")]
    public string href;
    
    /// <summary>
    /// DefaultValue omits the attribute when it equals locator, and the initializer makes an absent
    /// attribute read back as locator. The same pairing holds for actuate and encoding below.
    /// </summary>
    [System.Xml.Serialization.XmlAttributeAttribute()]
    [System.ComponentModel.DefaultValueAttribute(STREAMType.locator)]
    public STREAMType type = STREAMType.locator;
    
    [System.Xml.Serialization.XmlAttributeAttribute()]
    [System.ComponentModel.DefaultValueAttribute(STREAMActuate.onRequest)]
    public STREAMActuate actuate = STREAMActuate.onRequest;
    
    [System.Xml.Serialization.XmlAttributeAttribute()]
    [System.ComponentModel.DefaultValueAttribute(encodingType.none)]
    public encodingType encoding = encodingType.none;
    
    [System.Xml.Serialization.XmlAttributeAttribute()]
    public System.DateTime expires;
    
    /// <summary>
    /// Without this set to true, expires is not written, whatever date it holds.
    /// </summary>
    [System.Xml.Serialization.XmlIgnoreAttribute()]
    public bool expiresSpecified;
    
    [System.Xml.Serialization.XmlAttributeAttribute(DataType="token")]
    public string rights;
    
    /// <summary>
    /// The element's text content, alongside the attributes above.
    /// </summary>
    [System.Xml.Serialization.XmlTextAttribute()]
    public string Value;
}

[System.Xml.Serialization.XmlTypeAttribute(Namespace="http://vizier.u-strasbg.fr/xml/VOTable-1.1.xsd")]
[System.Xml.Serialization.XmlRootAttribute(Namespace="http://vizier.u-strasbg.fr/xml/VOTable-1.1.xsd", IsNullable=false)]
public class BINARY {
    
    public STREAM STREAM;
}

[System.Xml.Serialization.XmlTypeAttribute(Namespace="http://vizier.u-strasbg.fr/xml/VOTable-1.1.xsd")]
[System.Xml.Serialization.XmlRootAttribute(Namespace="http://vizier.u-strasbg.fr/xml/VOTable-1.1.xsd", IsNullable=false)]
public class TD {
    
    /// <summary>
    /// Collects the cell's text nodes; the tests read a cell as Text[0].
    /// </summary>
    [System.Xml.Serialization.XmlTextAttribute()]
    public string[] Text;
    
    [System.Xml.Serialization.XmlAttributeAttribute()]
    public encodingType encoding;
    
    /// <summary>
    /// encoding is written only while this is true.
    /// </summary>
    [System.Xml.Serialization.XmlIgnoreAttribute()]
    public bool encodingSpecified;
}

[System.Xml.Serialization.XmlTypeAttribute(Namespace="http://vizier.u-strasbg.fr/xml/VOTable-1.1.xsd")]
[System.Xml.Serialization.XmlRootAttribute(Namespace="http://vizier.u-strasbg.fr/xml/VOTable-1.1.xsd", IsNullable=false)]
public class DATA {
    
    /// <summary>
    /// The runtime type picks the element name on write, and the element name picks the type on
    /// read; an Item of another type can't be written.
    /// </summary>
    [System.Xml.Serialization.XmlElementAttribute("TABLEDATA", typeof(TABLEDATA))]
    [System.Xml.Serialization.XmlElementAttribute("FITS", typeof(FITS))]
    [System.Xml.Serialization.XmlElementAttribute("BINARY", typeof(BINARY))]
    public object Item;
}

[System.Xml.Serialization.XmlTypeAttribute(Namespace="http://vizier.u-strasbg.fr/xml/VOTable-1.1.xsd")]
[System.Xml.Serialization.XmlRootAttribute(Namespace="http://vizier.u-strasbg.fr/xml/VOTable-1.1.xsd", IsNullable=false)]
public class PARAMref {
    
    /// <summary>
    /// @ escapes the C# keyword, and the XML attribute is named ref.
    /// </summary>
    [System.Xml.Serialization.XmlAttributeAttribute(DataType="IDREF")]
    public string @ref;
}

[System.Xml.Serialization.XmlTypeAttribute(Namespace="http://vizier.u-strasbg.fr/xml/VOTable-1.1.xsd")]
[System.Xml.Serialization.XmlRootAttribute(Namespace="http://vizier.u-strasbg.fr/xml/VOTable-1.1.xsd", IsNullable=false)]
public class FIELDref {
    
    [System.Xml.Serialization.XmlAttributeAttribute(DataType="IDREF")]
    public string @ref;
}

[System.Xml.Serialization.XmlTypeAttribute(Namespace="http://vizier.u-strasbg.fr/xml/VOTable-1.1.xsd")]
public enum VOTABLEVersion {
    
    /// <summary>
    /// XmlEnum makes the single member read and write as the text 1.1.
    /// </summary>
    [System.Xml.Serialization.XmlEnumAttribute("1.1")]
    Item11,
}

[System.Xml.Serialization.XmlTypeAttribute(Namespace="http://vizier.u-strasbg.fr/xml/VOTable-1.1.xsd")]
public enum dataType {
    boolean,
    bit,
    unsignedByte,
    @short,
    @int,
    @long,
    @char,
    unicodeChar,
    @float,
    @double,
    floatComplex,
    doubleComplex,
}

[System.Xml.Serialization.XmlTypeAttribute(Namespace="http://vizier.u-strasbg.fr/xml/VOTable-1.1.xsd")]
public enum encodingType {
    gzip,
    base64,
    dynamic,
    none,
}

[System.Xml.Serialization.XmlTypeAttribute(Namespace="http://vizier.u-strasbg.fr/xml/VOTable-1.1.xsd")]
public enum STREAMType {
    locator,
    other,
}

[System.Xml.Serialization.XmlTypeAttribute(Namespace="http://vizier.u-strasbg.fr/xml/VOTable-1.1.xsd")]
public enum STREAMActuate {
    onLoad,
    onRequest,
    other,
    none,
}

[System.Xml.Serialization.XmlTypeAttribute(Namespace="http://vizier.u-strasbg.fr/xml/VOTable-1.1.xsd")]
[System.Xml.Serialization.XmlRootAttribute(Namespace="http://vizier.u-strasbg.fr/xml/VOTable-1.1.xsd", IsNullable=false)]
public class COOSYS {
    
    [System.Xml.Serialization.XmlAttributeAttribute(DataType="ID")]
    public string ID;
    
    [System.Xml.Serialization.XmlAttributeAttribute()]
    public string system;
}

[System.Xml.Serialization.XmlTypeAttribute(Namespace="http://vizier.u-strasbg.fr/xml/VOTable-1.1.xsd")]
[System.Xml.Serialization.XmlRootAttribute(Namespace="http://vizier.u-strasbg.fr/xml/VOTable-1.1.xsd", IsNullable=false)]
public class PARAM {
    
    [System.Xml.Serialization.XmlAttributeAttribute(DataType="token")]
    public string name;
    
    [System.Xml.Serialization.XmlAttributeAttribute()]
    public string value;
}

[System.Xml.Serialization.XmlTypeAttribute(Namespace="http://vizier.u-strasbg.fr/xml/VOTable-1.1.xsd")]
[System.Xml.Serialization.XmlRootAttribute(Namespace="http://vizier.u-strasbg.fr/xml/VOTable-1.1.xsd", IsNullable=false)]
public class INFO {
    
    [System.Xml.Serialization.XmlAttributeAttribute(DataType="token")]
    public string name;
    
    [System.Xml.Serialization.XmlAttributeAttribute()]
    public string value;
}

[System.Xml.Serialization.XmlTypeAttribute(Namespace="http://vizier.u-strasbg.fr/xml/VOTable-1.1.xsd")]
[System.Xml.Serialization.XmlRootAttribute(Namespace="http://vizier.u-strasbg.fr/xml/VOTable-1.1.xsd", IsNullable=false)]
public class RESOURCE {
    
    [System.Xml.Serialization.XmlElementAttribute("TABLE")]
    public TABLE[] TABLE;
}

[System.Xml.Serialization.XmlTypeAttribute(Namespace="http://vizier.u-strasbg.fr/xml/VOTable-1.1.xsd")]
[System.Xml.Serialization.XmlRootAttribute(Namespace="http://vizier.u-strasbg.fr/xml/VOTable-1.1.xsd", IsNullable=false)]
public class TABLE {
    
    /// <summary>
    /// Repeated FIELD elements directly under TABLE, in document order; they describe the TD cells
    /// of each row by position.
    /// </summary>
    [System.Xml.Serialization.XmlElementAttribute("FIELD")]
    public FIELD[] FIELD;
    
    public DATA DATA;
    
    [System.Xml.Serialization.XmlAttributeAttribute(DataType="token")]
    public string name;
}

[System.Xml.Serialization.XmlTypeAttribute(Namespace="http://vizier.u-strasbg.fr/xml/VOTable-1.1.xsd")]
[System.Xml.Serialization.XmlRootAttribute(Namespace="http://vizier.u-strasbg.fr/xml/VOTable-1.1.xsd", IsNullable=false)]
public class FIELD {
    
    [System.Xml.Serialization.XmlAttributeAttribute(DataType="ID")]
    public string ID;
    
    [System.Xml.Serialization.XmlAttributeAttribute(DataType="token")]
    public string name;
    
    [System.Xml.Serialization.XmlAttributeAttribute(DataType="token")]
    public string ucd;
    
    /// <summary>
    /// A non-nullable enum with no Specified flag, so it is always written; a FIELD whose datatype
    /// was never assigned writes boolean. A name not in dataType makes XmlSerializer reading fail,
    /// whereas LaxVotableParser falls back to char.
    /// </summary>
    [System.Xml.Serialization.XmlAttributeAttribute()]
    public dataType datatype;
    
    /// <summary>
    /// Kept as raw text; nothing here parses it.
    /// </summary>
    [System.Xml.Serialization.XmlAttributeAttribute()]
    public string arraysize;
}

[System.Xml.Serialization.XmlTypeAttribute(Namespace="http://vizier.u-strasbg.fr/xml/VOTable-1.1.xsd")]
[System.Xml.Serialization.XmlRootAttribute(Namespace="http://vizier.u-strasbg.fr/xml/VOTable-1.1.xsd", IsNullable=false)]
public class TABLEDATA {
    
    /// <summary>
    /// One element per row, with no wrapper between TABLEDATA and TR.
    /// </summary>
    [System.Xml.Serialization.XmlElementAttribute("TR")]
    public TR[] TR;
}

[System.Xml.Serialization.XmlTypeAttribute(Namespace="http://vizier.u-strasbg.fr/xml/VOTable-1.1.xsd")]
[System.Xml.Serialization.XmlRootAttribute(Namespace="http://vizier.u-strasbg.fr/xml/VOTable-1.1.xsd", IsNullable=false)]
public class TR {
    
    /// <summary>
    /// Cells in column order, matched to the FIELDs by position.
    /// </summary>
    [System.Xml.Serialization.XmlElementAttribute("TD")]
    public TD[] TD;
}
