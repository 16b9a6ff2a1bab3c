/*
 * Loads localized text from XML text assets into lookup tables for level dialogs, global dialogs,
 * item obtention descriptions and menu texts. TextManager picks the active language from the
 * system language in Awake, parses each asset with the minimal TinyXmlReader, and stores every
 * entry as a TranslatedText holding all six languages. TranslatedText.GetText resolves the
 * language at call time through the static s_ActiveLanguage. Dialog objects stay in the tables and
 * are reused, so GetDialog rewinds their quote cursor before handing them out.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// A sequence of quotes, each a face name plus translated text, read one at a time through a cursor
/// that Increment advances.
/// </summary>
public class Dialog
{
    private class Quote
    {
        public string m_Face;
        public TranslatedText m_Text;

        public Quote(string face, TranslatedText text)
        {
            m_Face = face;
            m_Text = text;
        }
    }
    private List<Quote> m_Quotes = new List<Quote>();
    /// <summary>
    /// Cursor into m_Quotes; reads need it below m_Quotes.Count, and IsFinished becomes true once
    /// it equals the count.
    /// </summary>
    private int m_QuoteIndex; 

    private bool m_Phone;

    public Dialog(bool phone)
    {
        m_Phone = phone;
    }

    public void AddQuote(string face, TranslatedText text)
    {
        Quote quote = new Quote(face, text);
        m_Quotes.Add(quote);
    }
    // v2.1
    public string GetCurrentFace()
    {
        // Indexing past the last quote throws ArgumentOutOfRangeException, so IsFinished must be
        // false before reading.
        return m_Quotes[m_QuoteIndex].m_Face;
    }

    public string GetCurrentQuote()
    {
        return m_Quotes[m_QuoteIndex].m_Text.GetText();
    }
    public void Increment()             { m_QuoteIndex++; }
    public bool IsFinished()            { return (m_QuoteIndex == m_Quotes.Count); }
    public void ResetQuoteIndex()       { m_QuoteIndex = 0; }
    public bool IsPhoneRequired()        { return m_Phone; }
    //---------------------

}

[AddComponentMenu("Scripts/Text/TextManager")]
public class TextManager : MonoBehaviour
{
    public enum Language
    {
        English = 0,
        French,
        Italian,
        German,   
        Spanish,
        Portuguese,
        Count,
    };

    public TextAsset            m_DialogFile;
    public TextAsset            m_GlobalDialogFile;
    public TextAsset            m_ObjectsObtentionFile;
    public TextAsset            m_MenusTextsFile;

    public GameManager          m_GameManager;

    private Dictionary<string, Dialog>      m_Dialogs = new Dictionary<string, Dialog>();
    private Dictionary<string, Dialog>      m_GlobalDialogs = new Dictionary<string, Dialog>();
    private Dictionary<string, TranslatedText> m_ObjectsObtention = new Dictionary<string, TranslatedText>();
    private Dictionary<string, TranslatedText>      m_MenusTexts = new Dictionary<string, TranslatedText>();
    /// <summary>
    /// Initial value only; Awake overwrites it from the system language.
    /// </summary>
    public static Language      s_ActiveLanguage = Language.French;

    private void Awake()
    {
        // The language is picked first, but loading stores every language, so only later GetText
        // calls depend on it.
        CheckActiveLangugage();
        LoadDialogs(m_DialogFile,ref m_Dialogs);
        LoadDialogs(m_GlobalDialogFile,ref m_GlobalDialogs);
		LoadObjectsObtention();
        LoadMenusTexts();

        if(m_GameManager == null)
        {
            m_GameManager = (GameManager)FindObjectOfType(typeof(GameManager));
        }
        
    }

   
    private void Update()
    {
    }


    void OnLevelWasLoaded(int level)
    {
        // Found again after every level load, since GetDialog reads the current world and level
        // from it.
        m_GameManager = (GameManager)FindObjectOfType(typeof(GameManager));
    }

	public Dialog GetDialog(int id)
	{
  		if(id >= 0)
        {
            // Level dialogs are keyed by absolute level number and id: (world - 1) *
            // LEVELS_PER_WORLD + level, an underscore, then the id, so world 1, level 3, id 5
            // gives "3_5".
            string key = ((m_GameManager.GetCurrentWorld() - 1) * Profile.LEVELS_PER_WORLD + m_GameManager.GetCurrentLevel()).ToString() + "_" + id.ToString();
			
	        // The dictionary indexer throws KeyNotFoundException for a missing key, so the id must
	        // exist in the loaded file; the reset rewinds the shared Dialog so it plays from its
	        // first quote each time.
	        Dialog dialog = m_Dialogs[key];
	        if(dialog != null)
	        {
	            dialog.ResetQuoteIndex();
	        }
	        return dialog;
        }
        else
        {
            // Negative ids select global dialogs, keyed by the id text itself, so -2 looks up
            // "-2".
            Dialog dialog = m_GlobalDialogs[id.ToString()];
            if(dialog != null)
	        {
	            dialog.ResetQuoteIndex();
	        }
	        return dialog;
        }
	}
	
	public string GetObjectObtentionDesc(string id)
	{
		if(m_ObjectsObtention.ContainsKey(id))
		{
			return m_ObjectsObtention[id].GetText();
		}
		
		// A missing id returns a fixed placeholder string rather than throwing.
		return "No desc available";
	}

    public string GetMenusText(string id)
    {
        if (m_MenusTexts.ContainsKey(id))
        {
            return m_MenusTexts[id].GetText();
        }

        return "No Text";
    }

    private void CheckActiveLangugage()
    {
        SystemLanguage activeSystemLanguage = Application.systemLanguage;
        
		switch(activeSystemLanguage)
        {
            case SystemLanguage.French: s_ActiveLanguage = Language.French;
                break;
            case SystemLanguage.Italian: s_ActiveLanguage = Language.Italian;
                break;
            case SystemLanguage.German: s_ActiveLanguage = Language.German;
                break;
            case SystemLanguage.Spanish: s_ActiveLanguage = Language.Spanish;
                break;
            case SystemLanguage.Portuguese: s_ActiveLanguage = Language.Portuguese;
                break;
			// Catalan and Basque map to Spanish; any language without a case falls back to
			// English.
			case SystemLanguage.Catalan: s_ActiveLanguage = Language.Spanish;
                break;
			case SystemLanguage.Basque: s_ActiveLanguage = Language.Spanish;
                break;
            default: s_ActiveLanguage = Language.English;
                break;
        }
    }

    private void LoadDialogs(TextAsset dialogFile, ref Dictionary<string,Dialog> dialogDictionary)
	{
        if(dialogFile == null)
        {
            return;
        }

		// These locals live outside the loops, so a Line missing a Face or language tag reuses the
		// value from the previous Line, and a Dialog without an ID reuses the previous id.
		string dialogIdString = string.Empty;
		string phoneString = "0";
		
		string dialogFace = string.Empty;
		
		string textFrench = string.Empty;
		string textEnglish = string.Empty;
        string textItalian = string.Empty;
        string textGerman = string.Empty;
        string textSpanish = string.Empty;
        string textPortuguese = string.Empty;
		
		Dialog newDialog = null;
	
		TinyXmlReader XmlR = new TinyXmlReader(dialogFile.text);

		while(XmlR.Read())
		{
			if((XmlR.tagName == "Dialog") && (XmlR.isOpeningTag))
			{
				//----------------------------
				// A dialog = => [Dialog ID + Phone + Lines]
				while(XmlR.Read("Dialog"))
				{
					if((XmlR.tagName == "ID") && (XmlR.isOpeningTag))
					{
						dialogIdString = XmlR.content;
					}
					else if((XmlR.tagName == "Phone") && (XmlR.isOpeningTag))
					{
						phoneString = XmlR.content;
						// The Dialog is created only when the Phone tag is read, so Phone must
						// come before the first Line; a value of exactly "1" makes IsPhoneRequired
						// return true.
						newDialog = new Dialog(phoneString == "1");
					}
					else if((XmlR.tagName == "Line") && (XmlR.isOpeningTag))
					{
						//----------------------------
						// A line = [Face + Language1 + Language2 + ... ]
						while(XmlR.Read("Line"))
						{
							// FACE
							if ((XmlR.tagName == "Face") && (XmlR.isOpeningTag))
							{
								dialogFace = XmlR.content;
							}
							
							// LANGUAGE
							if ((XmlR.tagName == "French") && (XmlR.isOpeningTag))
							{
								textFrench = XmlR.content;
							}
							if ((XmlR.tagName == "English") && (XmlR.isOpeningTag))
							{
								textEnglish = XmlR.content;
							}
							if ((XmlR.tagName == "Italian") && (XmlR.isOpeningTag))
							{
								textItalian = XmlR.content;
							}
							if ((XmlR.tagName == "Spanish") && (XmlR.isOpeningTag))
							{
								textSpanish = XmlR.content;
							}
							if ((XmlR.tagName == "German") && (XmlR.isOpeningTag))
							{
								textGerman = XmlR.content;
							}
                            if ((XmlR.tagName == "Portuguese") && (XmlR.isOpeningTag))
							{
								textPortuguese = XmlR.content;
							}							
						}
						//----------------------------
						TranslatedText quoteText = new TranslatedText(textEnglish, textFrench, textItalian, textGerman, textSpanish, textPortuguese);
						// One quote is added per Line in file order, which is the order the cursor
						// plays them.
						newDialog.AddQuote(dialogFace, quoteText);
					}
				}
				
				// Dictionary.Add throws ArgumentException on a duplicate id, so each Dialog ID
				// must be unique within a file.
				dialogDictionary.Add(dialogIdString, newDialog);
			}
		}		
	}

    private void LoadObjectsObtention()
    {
        if(m_ObjectsObtentionFile == null)
        {
            return;
        }

        string itemIdString = string.Empty;
        
        string textFrench = string.Empty;
        string textEnglish = string.Empty;
        string textItalian = string.Empty;
        string textGerman = string.Empty;
        string textSpanish = string.Empty;
        string textPortuguese = string.Empty;
        
        TinyXmlReader XmlR = new TinyXmlReader(m_ObjectsObtentionFile.text);

        while (XmlR.Read())
        {
            // Same element walk as LoadDialogs: each Desc becomes one entry, and its fields carry
            // over into the next Desc when a tag is absent.
            if ((XmlR.tagName == "Desc") && (XmlR.isOpeningTag))
            {
                while (XmlR.Read("Desc"))
                {
                    if ((XmlR.tagName == "ID") && (XmlR.isOpeningTag))
                    {
                        itemIdString = XmlR.content;
                    }

                    // LANGUAGE
                    if ((XmlR.tagName == "French") && (XmlR.isOpeningTag))
                    {
                        textFrench = XmlR.content;
                    }
                    if ((XmlR.tagName == "English") && (XmlR.isOpeningTag))
                    {
                        textEnglish = XmlR.content;
                    }
                    if ((XmlR.tagName == "Italian") && (XmlR.isOpeningTag))
                    {
                        textItalian = XmlR.content;
                    }
                    if ((XmlR.tagName == "Spanish") && (XmlR.isOpeningTag))
                    {
                        textSpanish = XmlR.content;
                    }
                    if ((XmlR.tagName == "German") && (XmlR.isOpeningTag))
                    {
                        textGerman = XmlR.content;
                    }
                    if ((XmlR.tagName == "Portuguese") && (XmlR.isOpeningTag))
                    {
                        textPortuguese = XmlR.content;
                    }
                }
                //----------------------------
                TranslatedText newObjObtention = new TranslatedText(textEnglish, textFrench, textItalian, textGerman, textSpanish, textPortuguese);
                // Duplicate item ids throw from Add, as in the dialog tables.
                m_ObjectsObtention.Add(itemIdString, newObjObtention);
            }
        }		
    }

    private void LoadMenusTexts()
    {
        if (m_MenusTextsFile == null)
        {
            return;
        }

        string idString = string.Empty;

        string textFrench = string.Empty;
        string textEnglish = string.Empty;
        string textItalian = string.Empty;
        string textGerman = string.Empty;
        string textSpanish = string.Empty;
        string textPortuguese = string.Empty;

        TinyXmlReader XmlR = new TinyXmlReader(m_MenusTextsFile.text);

        while (XmlR.Read())
        {
            // Each Text element becomes one menu entry keyed by its ID, with the same field
            // carry-over and duplicate rule as the other loaders.
            if ((XmlR.tagName == "Text") && (XmlR.isOpeningTag))
            {
                while (XmlR.Read("Text"))
                {
                    if ((XmlR.tagName == "ID") && (XmlR.isOpeningTag))
                    {
                        idString = XmlR.content;
                    }

                    // LANGUAGE
                    if ((XmlR.tagName == "French") && (XmlR.isOpeningTag))
                    {
                        textFrench = XmlR.content;
                    }
                    if ((XmlR.tagName == "English") && (XmlR.isOpeningTag))
                    {
                        textEnglish = XmlR.content;
                    }
                    if ((XmlR.tagName == "Italian") && (XmlR.isOpeningTag))
                    {
                        textItalian = XmlR.content;
                    }
                    if ((XmlR.tagName == "Spanish") && (XmlR.isOpeningTag))
                    {
                        textSpanish = XmlR.content;
                    }
                    if ((XmlR.tagName == "German") && (XmlR.isOpeningTag))
                    {
                        textGerman = XmlR.content;
                    }
                    if ((XmlR.tagName == "Portuguese") && (XmlR.isOpeningTag))
                    {
                        textPortuguese = XmlR.content;
                    }
                }
                //----------------------------
                TranslatedText menuText = new TranslatedText(textEnglish, textFrench, textItalian, textGerman, textSpanish, textPortuguese);
                m_MenusTexts.Add(idString, menuText);
            }
        }		
    }
}
//=======================================================================================

public class TinyXmlReader
{
	/// <summary>
	/// State of the most recent tag: its name without a leading slash, whether it opens, and for
	/// opening tags the trimmed text up to the next '&lt;'.
	/// </summary>
	public string tagName   = string.Empty;
	public string content   = string.Empty;
	public bool isOpeningTag = false;

	private string xmlString  = string.Empty;
	/// <summary>
	/// Scan position in xmlString; it becomes -1 once no further '&lt;' exists, after which Read
	/// keeps returning false.
	/// </summary>
	private int idx 	  	  = 0;
	
	public TinyXmlReader(string newXmlString)
	{
		xmlString = newXmlString;
	}

	private int IndexOf(char _c, int _i)
	{
		for(int i = _i; i < xmlString.Length; i++)
		{
			if(xmlString[i] == _c)
				return i;
		}
		return -1;
		
	}
	
	/// <summary>
	/// Finds the next '&lt;', takes the name up to the first '&gt;' or space, and for opening tags
	/// takes the text after '&gt;' up to the next '&lt;'. Example on "&lt;ID&gt;12&lt;/ID&gt;": the
	/// first call yields tagName "ID", opening, content "12"; the next call yields tagName "ID",
	/// closing.
	/// </summary>
	public bool Read()
	{
		// Looking for "<"
		if(idx > -1)
			idx = xmlString.IndexOf("<", idx);
		
		if(idx == -1)
		{
			return false;
		}
		
		idx ++;
		
		// Looking for ">" or " "
		// Reading Tag Name
		int idx2 = IndexOf('>', idx);
		int idx3 = IndexOf(' ', idx);

		// A space ends the name only if it comes before '>', so "<Line a=1>" yields "Line" while
		// "<ID>a b<" yields "ID".
		if((idx3 == -1) || (idx2 < idx3))
			idx3 = idx2;
		
		if(idx2 == -1)
		{
			return false;
		}
		
		tagName = xmlString.Substring(idx, idx3-idx);
		// The position is left at '>', so the next '<' searched below and by the next Read is the
		// one right after the content.
		idx = idx2;
		
		// ending tag ?
		if(tagName.StartsWith("/"))
		{
			isOpeningTag = false;
			tagName = tagName.Remove(0,1);
		}
		else
		{
			isOpeningTag = true;
		}
		
		// Reading Tag Content
		if(isOpeningTag)
		{
			int idx4 =  xmlString.IndexOf("<", idx);
				if(idx4 == -1)
				{
					return false;
				}
				
			// Closing tags leave content unchanged, so it still holds the text of the last opening
			// tag.
			content = xmlString.Substring(idx+1, idx4-idx-1);
			content = content.Trim();
		}
		
		return true;
	}
	
	/// <summary>
	/// Like Read, but also returns false on reaching the closing tag named endingTag, letting a
	/// loop stop at the end of one element; that closing tag is consumed.
	/// </summary>
	public bool Read(string endingTag)
	{
        bool success = Read();
        if ((tagName == endingTag) && (!isOpeningTag))
        {
            success = false;
        }

        return success;
	}
}

/// <summary>
/// Stores one string per Language value, indexed by the enum's integer value, and returns the one
/// for the active language at call time.
/// </summary>
public class TranslatedText
{
    /// <summary>
    /// Sized by Language.Count, which as the last enum member equals 6, giving one slot per
    /// language.
    /// </summary>
    private string[] m_Texts = new string[(int)TextManager.Language.Count];

    public TranslatedText(string english, string french, string italian, string german, 
                            string spanish, string portuguese)
    {
        m_Texts[(int)TextManager.Language.English] = english;
        m_Texts[(int)TextManager.Language.French] = french;
        m_Texts[(int)TextManager.Language.Italian] = italian;
        m_Texts[(int)TextManager.Language.German] = german;
        m_Texts[(int)TextManager.Language.Spanish] = spanish;
        m_Texts[(int)TextManager.Language.Portuguese] = portuguese;
    }

    public string GetText()
    {
        // Only a null entry gives the fallback; the three TextManager loaders always pass non-null
        // strings, so for their texts a missing translation comes back empty instead.
        if(m_Texts[(int)TextManager.s_ActiveLanguage] != null)
        {
            return m_Texts[(int)TextManager.s_ActiveLanguage];
        }

        return "Language not supported";
    }
}
