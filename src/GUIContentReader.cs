/*
 * Lazily created singleton that reads an XML file of GUI texts into an id-to-text table and
 * answers lookups by id. The constructor loads the French file, and setting Language reloads the
 * table from the French or English file.
 */
using UnityEngine;
using System.IO;
using System.Xml;

public class GUIContentReader
{
	private string language;
	private string protocol;
	private SimpleDictionary<string, string> tableIdContent;
	private static GUIContentReader instance;

	private GUIContentReader()
	{
		tableIdContent = new SimpleDictionary<string, string>();
		
		if (Application.isWebPlayer) protocol = string.Empty;
		else protocol = "file://";
		
		Load("GUIContent_FR.xml");
		language = "french";
	}
		
	public string Language
	{
		get { return language; }
		set
		{
			// Values other than "french" or "english" are ignored, so the current table and
			// language stay unchanged.
			if (language != value) {
				if (value == "french") { Load("GUIContent_FR.xml"); language = value; }
				else if (value == "english") { Load("GUIContent_EN.xml"); language = value; }
			}	
		}
	}
	
	public static GUIContentReader GetInstance()
	{
		if (instance == null) instance = new GUIContentReader();
		return instance;
	}

	private void Load(string fileName)
	{
		XmlReader xr = XmlReader.Create(protocol + Application.dataPath + "/" + fileName);
		
		if (xr != null) {
			// Clearing first keeps texts of the previously loaded language from remaining in the
			// table.
			tableIdContent.Clear();
			
			// moving the cursor to the first node element
			xr.MoveToContent();
			
			bool attributePresent = false;
			string id = string.Empty;

			while (xr.Read()) {
				// Only elements whose first attribute is named id are stored, paired with the
				// element's text as read by ReadString.
				if (xr.NodeType == XmlNodeType.Element && xr.HasAttributes) {
					
					// on se place sur le premier attribut
					xr.MoveToFirstAttribute();
						
					// on récupère l'identificateur
					if (xr.Name == "id") {
						id = xr.Value;
						attributePresent = true;
					}
						
					// on revient à l'element
					xr.MoveToElement();
					
					// rajout de la paire id-contenu
					if (attributePresent) {
						tableIdContent.Put(id, xr.ReadString());
						attributePresent = false;
					}
				}
			}
			xr.Close();
		}	
	}
	
	public string GetContent(string ID)
	{
		// An unknown id yields null rather than an exception.
		if (tableIdContent.ContainsKey(ID)) return tableIdContent.Get(ID);
		return null;
	}
}
