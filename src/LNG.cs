/*
 * Builds and serves one static string table for UI text, picking German entries when the device's
 * system language is German and English entries for every other language. Init empties the table
 * and refills it through CreateLanguageDictionaries, so it can be called again from several places
 * without Dictionary.Add failing on duplicate keys. Get is the read path: it returns the stored
 * text for a key, or the caller's fallback when the key is absent or the lookup throws.
 * GetHelpFileName applies the same language test on its own and does not touch the table.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// All members are static, so the table is shared by every caller and every instance of this
/// component; nothing here depends on the component being attached to a GameObject.
/// </summary>
public class LNG : MonoBehaviour
{
    // Dictionary gets filled with UI-Strings
    public static Dictionary<string, string> LanguageText = new Dictionary<string, string>();

    // LNG.LanguageText will be filled with Keys (Constants) and Values (UI-Strings)
    public static void Init() {
        // Clearing first matters because Dictionary.Add throws ArgumentException on a key that
        // already exists; a second Init without this call would fail on the first entry,
        // MNU_ERROR_CAPTION, in either language.
        LanguageText.Clear();
        // SystemLanguage.German becomes "german" after ToString and ToLower, which is the exact
        // string CreateLanguageDictionaries tests; any other value, for example "french", selects
        // the English set.
        CreateLanguageDictionaries(Application.systemLanguage.ToString().ToLower());
	}

	// returns language token for filename
	public static string GetHelpFileName() {
	    // Repeats the language test from Init instead of reading the table, so the result is the
	    // same whether or not Init has run.
	    if (Application.systemLanguage.ToString().ToLower() == "german") {
			return "de";
		}
		else {
    		// Every system language other than German yields an empty token.
    		return "";
		}
	}

    // looks up LNG-Constants (Key) in LanguageText, returns sDefaultText if the key is missing
    public static string Get(string sKey, string sDefaultText ) {

	    // log if dictionary is not initialized
		if ( LanguageText.Count == 0 ) {
            // An empty table only produces a log line here; the lookup below still runs, and every
            // key then falls back to sDefaultText.
            Debug.Log( "No entries in hash table!" );
		}

        // With ContainsKey guarding the indexer, a missing key does not throw; the catch is
        // reached for a null sKey, since ContainsKey rejects null with ArgumentNullException.
        try {
			// Example: Get("MNU_OK", "OK") returns the stored "OK", while Get("UNKNOWN", "x")
			// returns "x" without any log line.
			return LanguageText.ContainsKey(sKey) ? LanguageText[ sKey ] : sDefaultText;
        }
        catch
        {
			// For a null key the concatenation prints an empty key name; the fallback is then
			// returned just as on a miss.
			Debug.Log( "Key = " + sKey + " is not found." );
            return sDefaultText;
        }
    }

    // fills LanguageText
    // puts key / value pairs into LanguageText
    // key      = LNG-Constants
    // value    = UI-Strings
    public static void CreateLanguageDictionaries( string sLanguage )
    {
		// german resources
		if (sLanguage == "german") {
			// Each key may appear only once per branch, since a repeated Add throws and leaves the
			// table filled only up to that entry; a new key also needs adding to the English
			// branch, or Get returns the caller's fallback for it there.
			LanguageText.Add( "MNU_ERROR_CAPTION","Fehler" );
			// The escaped \n sequences become real newline characters in the stored text, so the
			// message spans several lines.
			LanguageText.Add( "MNU_NO_DATA","Es wurden weder Online- noch Offline-Daten gefunden!\nBitte überprüfen Sie Ihre Internetverbindung und starten das Programm erneut!" );
			LanguageText.Add( "MNU_OK","OK" );
            LanguageText.Add("MNU_ONLINE", "Internet");
            // MenuTree reads MNU_OFFLINE for the caption of its local folder node and passes
            // "Local" as the fallback.
            LanguageText.Add("MNU_OFFLINE", "Lokal");
	    LanguageText.Add( "MNU_VIEW", "Anzeigen" );
			LanguageText.Add( "MNU_DOWNLOAD","Download" );
			LanguageText.Add( "MNU_REMOVE","Entfernen" );
			LanguageText.Add( "MNU_LOGIN","Anmelden" );
			LanguageText.Add( "MNU_CONFIG","Optionen" );
			LanguageText.Add( "MNU_UPLOAD","Upload" );
			LanguageText.Add( "MNU_EXIT","Beenden" );
			LanguageText.Add( "MNU_HOME","Start" );
			LanguageText.Add( "MNU_BACK","Zurück" );
			LanguageText.Add( "MNU_NO_ONLINE_DATA", "Es wurden keine Onlinedaten gefunden. Prüfen Sie Ihre Internetverbindung und Ihre aktuellen Anmeldedaten!" );
	    LanguageText.Add( "MNU_CREDENTIALS","Die aktuellen Anmeldedaten konnten nicht verifiziert werden (keine Daten)!" );
			LanguageText.Add( "MNU_COMPANY","Katalog:" );
			LanguageText.Add( "MNU_USER","Benutzer:" );
			LanguageText.Add( "MNU_PASSWORD","Passwort:" );
			LanguageText.Add ("MNU_SERVER", "Server:");
		        LanguageText.Add( "MNU_DEMO","Demo" );
			// Holds two placeholders, {0} and {1}; they stay literal in the table and are filled
			// only if a caller formats the text with that many arguments.
			LanguageText.Add( "MNU_UPDATE_AVAIL","Es gibt ein Update für diese Anwendung!\nNeue Version: {0}\nInstallierte Version: {1}" );
			LanguageText.Add( "MNU_LOCAL_DELETE","Modell {0} wurde entfernt!" );
			LanguageText.Add( "MNU_ONLINE_DELETE","Modell wurde vom Server entfernt!" );
			LanguageText.Add( "MNU_LOCAL_DELETE_SWITCH","Letztes Offline-Modell {0} wurde entfernt! Wechsle zu Online-Daten." );
			LanguageText.Add( "MNU_DOWNLOAD_COMPLETE","Download wurde erfolgreich abgeschlossen!" );
			LanguageText.Add( "MNU_UPLOAD_COMPLETE","Der Upload wurde erfolgreich abgeschlossen!" );
			// Like MNU_LOCAL_DELETE above, this text keeps its {0} slot unfilled; the table itself
			// stores no number.
			LanguageText.Add( "MNU_DEMO_LIMIT","Die LT-Version erlaubt maximal {0} lokale Modelle!" );
			LanguageText.Add( "MNU_QUALITY","Shader:" );
			LanguageText.Add( "MNU_QUALITY_PROMPT", "Bitte wählen Sie die gewünschten Optionen");
			LanguageText.Add( "MNU_FPS","FPS anzeigen:" );
			LanguageText.Add( "MNU_SOUND","Tastentöne:" );
			LanguageText.Add( "MNU_YES","Ja" );
			LanguageText.Add( "MNU_NO","Nein" );
			LanguageText.Add( "MNU_CLEAR_CACHE","Cache leeren" );
			// Entry order does not matter to a dictionary, so listing MNU_QUALITY2 and 3 before 1
			// changes nothing; the number in the key alone decides which text a lookup returns.
			LanguageText.Add( "MNU_QUALITY2","Grafik: Einfach" );
			LanguageText.Add( "MNU_QUALITY3","Grafik: Physical Based" );
			LanguageText.Add( "MNU_QUALITY1","Grafik: Simuliert (MatCap)" );
			LanguageText.Add( "MNU_QUALITY4","Grafik: Beidseitig" );
			LanguageText.Add( "MNU_QUALITY5","Grafik: Flach" );
			// Numbered 1 to 5 in the key; a number outside that range, such as MNU_QUALITYLEVEL6,
			// is absent and yields the caller's fallback.
			LanguageText.Add( "MNU_QUALITYLEVEL1","Qualität: Schnellste" );
			LanguageText.Add( "MNU_QUALITYLEVEL2","Qualität: Schnell" );
			LanguageText.Add( "MNU_QUALITYLEVEL3","Qualität: Einfach" );
			LanguageText.Add( "MNU_QUALITYLEVEL4","Qualität: Schön" );
			LanguageText.Add( "MNU_QUALITYLEVEL5","Qualität: Fantastisch" );
			// Four captions numbered 1 to 4, where 1 means no smoothing and 2 to 4 carry the
			// angles 30, 60 and 90 degrees.
			LanguageText.Add( "MNU_NORMAL1","Keine Kantenglättung" );
			LanguageText.Add( "MNU_NORMAL2","Kantenglättung 30°" );
			LanguageText.Add( "MNU_NORMAL3","Kantenglättung 60°" );
			LanguageText.Add( "MNU_NORMAL4","Kantenglättung 90°" );
			LanguageText.Add( "MNU_FULLSCREEN","Vollbild" );
			LanguageText.Add( "MNU_WINDOW","Fenster" );
			LanguageText.Add( "MNU_BG", "Hintergrund:" );
			LanguageText.Add( "MNU_BG_BLUE","Blau" );
			LanguageText.Add( "MNU_BG_BLACK", "Schwarz" );
			// Two distinct login failures: MNU_LOGIN_ERROR for rejected credentials and
			// MNU_LOGIN_SERVER_ERROR for the server entry.
			LanguageText.Add( "MNU_LOGIN_ERROR", "Ungültige Anmeldedaten - korrigieren Sie die Eingabe oder verwenden den Demo-Zugang!");
			LanguageText.Add( "MNU_LOGIN_SERVER_ERROR", "Ungültiger Server!");
			LanguageText.Add( "MNU_COLLISION_MESH", "Kollision: Mesh");
			LanguageText.Add( "MNU_COLLISION_OCTREE", "Kollision: Octree");

			// Neither clipboard text has a placeholder, so the copied URL itself is not part of
			// either message.
			LanguageText.Add( "COPY_TO_CLIPBOARD", "ThreeJS-URL kopieren");
			LanguageText.Add( "MSG_COPY_TO_CLIPBOARD", "Url wurde in die Zwischenablage kopiert");
			
			// ERR_LOAD1 names the assetBundle==null condition in its text, which sets that failure
			// apart from the general ERR_LOAD2.
			LanguageText.Add( "ERR_LOAD1","Ladefehler (assetBundle==null)" );
			LanguageText.Add( "ERR_LOAD2","Ladefehler" );
			LanguageText.Add( "GUI_ROOT", "Hauptmodell" );
			LanguageText.Add( "GUI_PARENT", "Übergeordnet" );
			LanguageText.Add( "GUI_CHILD", "Details ({0})" );
	    LanguageText.Add( "GUI_BROWSE", "Modelbaum" );
			LanguageText.Add( "GUI_LOAD", "Laden" );
			LanguageText.Add( "GUI_ADD", "Objekt in den Warenkorb legen ({0})" );
			LanguageText.Add( "GUI_RENDERMODE","Rendermodus Opak/Transparent" );
			LanguageText.Add( "GUI_SELECTMODE","Rendermouds Hervorheben (grün)" );
			LanguageText.Add( "GUI_RESETCAM","Alles zeigen" );
			// Two placeholders joined by an x, filled by the caller in the order {0} then {1}.
			LanguageText.Add( "GUI_FULLSCREEN","Vollbild-Modus ({0}x{1})" );
			LanguageText.Add( "GUI_WINDOW","Fenster-Modus" );
			LanguageText.Add( "GUI_FONT","Schriftgröße" );
	    LanguageText.Add( "GUI_BASKET", "Warenkorb zeigen ({0} Objekte)" );
			LanguageText.Add( "GUI_BASKET_EMPTY", "Der Warenkorb ist leer" );
			LanguageText.Add( "GUI_LIST","Liste zeigen/verbergen" );
			LanguageText.Add( "GUI_FOCUS","Auf Objekt zentrieren" );
	    LanguageText.Add( "GUI_AR","Live-Kamera (AR)" );
 	    LanguageText.Add( "GUI_HELP","Online-Hilfe" );
			LanguageText.Add( "GUI_MENU", "Hauptmenü " );
			// The trailing space in this text and in GUI_MENU is part of the stored value.
			LanguageText.Add( "GUI_MENU_BTN", "<<< Menü " );
			LanguageText.Add( "GUI_ATTACHMENT", "Verfügbare Dokumente");
			LanguageText.Add( "GUI_ADDED_TO_BASKET", "{0} wurde in den Warenkorb gelegt!" );
			LanguageText.Add( "GUI_OPTION","Optionen" );
	    	LanguageText.Add( "GUI_SSAO_ON","Bildeffekt aktivieren" );
			LanguageText.Add( "GUI_SSAO_OFF","Bildeffekt deaktivieren" );
			
			// basket
			LanguageText.Add( "BASKET_CNT", "Anzahl" );
			// The BASKET_ keys share a prefix only by convention; lookups match the whole key
			// exactly and case-sensitively, because the dictionary uses the default string
			// comparer.
			LanguageText.Add( "BASKET_NUM", "Bestellnummer" );
			LanguageText.Add( "BASKET_DESC", "Beschreibung" );
			LanguageText.Add( "BASKET_VOL", "Dimension" );
			LanguageText.Add( "BASKET_WGT", "Gewicht" );
			LanguageText.Add( "BASKET_MAIL", "Warenkorb senden an" );
			LanguageText.Add( "BASKET_MAIL_CC", "Bitte geben Sie Ihre Mailadresse ein und bestätigen diese Bestellung:" );
			LanguageText.Add( "BASKET_CONFIRM", "Hiermit bestätige ich die Vollständigkeit und Richtigkeit dieser Bestellung!" );
			LanguageText.Add( "BASKET_ORDER_SEND", "Ihre Bestellung wurde gesendet!" );
			LanguageText.Add( "BASKET_MAIL_SEND", "Mail wurde am {0} verschickt!" );
	    LanguageText.Add( "BASKET_DELETE_ITEM", "Wollen Sie diesen Artikel wirklich löschen?" );
			LanguageText.Add( "BASKET_DELETE", "Löschen" );
			LanguageText.Add( "BASKET_EMPTY", "Wollen Sie den Warenkorb wirklich komplett löschen?" );
			LanguageText.Add( "BASKET_DLG", "Bestätigen" );
			LanguageText.Add( "BASKET_ACTION", "Aktion" );
			LanguageText.Add( "BASKET_ORDER", "Bestellen" );
			
			// misc
			LanguageText.Add( "RESOLUTION_CHANGED", "Bildschirmauflösung wurde geändert: " );
	    LanguageText.Add( "GUI_UPDATE", "Aktualisieren" );
			LanguageText.Add( "GUI_BACK", "Zurück" );
	    LanguageText.Add( "GUI_CANCEL", "Abbrechen" );
			LanguageText.Add( "GUI_HIDE","Verbergen" );
			LanguageText.Add( "GUI_SHOW","Anzeigen" );
	    LanguageText.Add( "GUI_SEARCH", "Suchen" );
			LanguageText.Add( "SEARCH_PROMPT","(Suchwert)" );
			LanguageText.Add( "DS_WWW","Internet" );
			LanguageText.Add( "DS_FILE","HD/SD" );
			LanguageText.Add( "DS_CACHE","Cache" );
	    LanguageText.Add( "PB_DATA","Daten" );
			LanguageText.Add( "PB_SCENE","Szene" );
			LanguageText.Add( "PB_ATTACHMENT","Anhänge" );
			LanguageText.Add( "AR_FOCUS_LOST", "Marker konnte nicht gefunden werden!" );
			LanguageText.Add( "PATENTS", "Geschützt durch eines oder mehrere der folgende Patente:\n\tCH 706 063, CH706 066, DE102013001630\nund andere erteilte und anhängige Patente." );
			LanguageText.Add("ANDROID_CLEAN_UP", "Speicheroptimierung");
			LanguageText.Add( "ANDROID_WAIT", "Bitte warten...");
			LanguageText.Add("ANDROID_AR", "Augmented reality (experimentell)");

			// CONFIRM_Caption mixes case; because keys are compared exactly, a lookup of
			// CONFIRM_CAPTION would miss it and return the fallback.
			LanguageText.Add( "CONFIRM_Caption","Bestätigen" );
			LanguageText.Add( "MSG_DELETE","Wollen Sie dieses Modell wirklich entfernen?" );
			LanguageText.Add( "MSG_DELETE_ONLINE","Wollen Sie dieses Modell wirklich vom Server entfernen?" );
			LanguageText.Add( "MSG_DELETE_LOCAL","Wollen Sie dieses lokale Modell wirklich entfernen?" );
			LanguageText.Add( "MSG_CONFIRM_UPLOAD","Wollen Sie dieses lokale Modell wirklich auf den Server hochladen?" );
			LanguageText.Add( "MSG_INPUT_PROMPT","Text eingeben..." );
			LanguageText.Add( "MSG_HINT","Hinweis" );
			// The limits 250 and 128MB exist only inside these texts; nothing in this class checks
			// them.
			LanguageText.Add( "MSG_TOO_MANY_INSTANCES","Über 250 Assemblies/Parts. Laden kann dauern oder auf Mobilgeräten unmöglich sein!" );
			LanguageText.Add( "MSG_MAX_FILESIZE", "Max. Dateigröße (128MB) überschritten" );

			// RENDERMODE_ keys are numbered from 0, unlike the quality keys, which start at 1.
			LanguageText.Add( "RENDERMODE_0","Solide" );
			LanguageText.Add( "RENDERMODE_1","Transparent" );

			// search
			LanguageText.Add( "MNU_SEARCH0","Beschreibung" );
			LanguageText.Add( "MNU_SEARCH1","Artikel#" );
			LanguageText.Add( "MNU_SEARCH2","GUID" );
			LanguageText.Add( "MSG_SEARCH_FOUND","Der gesuchte Text wurde in {0} Baugruppen gefunden!" );
			LanguageText.Add( "MSG_SEARCH_NOT_FOUND","Der gesuchte Text wurde in keiner Baugruppe gefunden!" );

			// android optimierung
            LanguageText.Add("MSG_RESTART", "Bitte starten Sie die Anwendung erneut, damit die Änderungen aktiviert werden!");

			// pdf rendering
			LanguageText.Add("PDF_PREV", "Vorige");
			// PDF navigation and error texts, looked up like every other key.
			LanguageText.Add("PDF_NEXT", "Nächste");
 			LanguageText.Add("PDF_ENTIRE_PAGE", "Ganze Seite");
			LanguageText.Add("PDF_ERROR", "PDF-Dokument konnte nicht geladen werden");

		}
		else {
			// english resources
            LanguageText.Add("MNU_ERROR_CAPTION", "Error");
			// Fallback branch for every language other than German; it needs the same keys as the
			// German branch so Get finds each key in either language.
			LanguageText.Add( "MNU_NO_DATA","Failed to load offline and online data!\nPlease check your internet connection and restart the application!" );
            LanguageText.Add("MNU_OK", "OK");
			LanguageText.Add("MNU_ONLINE", "Internet");
			LanguageText.Add("MNU_OFFLINE", "Local");
			LanguageText.Add("MNU_VIEW","View" );
		        LanguageText.Add("MNU_DOWNLOAD", "Download");
	        LanguageText.Add( "MNU_REMOVE","Remove" );
			LanguageText.Add( "MNU_CONFIG","Options" );
			LanguageText.Add( "MNU_UPLOAD","Upload" );
			LanguageText.Add( "MNU_EXIT","Exit" );
			LanguageText.Add( "MNU_HOME","Home" );
			LanguageText.Add( "MNU_BACK","Back" );
			LanguageText.Add( "MNU_NO_ONLINE_DATA", "No online data available. Please check your online connection and the current credentials!" );
			LanguageText.Add( "MNU_CREDENTIALS","Could not verify current credentials (no data)!");
			LanguageText.Add( "MNU_CLEAR_CACHE","Clear cache" );
			LanguageText.Add( "MNU_LOGIN","Login" );
			LanguageText.Add( "MNU_COMPANY","Catalog:" );
			LanguageText.Add( "MNU_USER","User:" );
			LanguageText.Add( "MNU_PASSWORD","Password:" );
			LanguageText.Add ("MNU_SERVER", "Server:");
		        LanguageText.Add( "MNU_DEMO","Demo" );
			// Same two placeholders as the German text, {0} then {1}.
			LanguageText.Add( "MNU_UPDATE_AVAIL","There is a never app version available!\nNew version: {0}\nInstalled version: {1}" );
			LanguageText.Add( "MNU_LOCAL_DELETE","Model {0} has been removed!" );
			LanguageText.Add( "MNU_LOCAL_DELETE_SWITCH","Last local model {0} has been removed! Changing view to online." );
			LanguageText.Add( "MNU_ONLINE_DELETE","Successfully removed model from server!" );
			LanguageText.Add( "MNU_DOWNLOAD_COMPLETE","Download complete!" );
			LanguageText.Add( "MNU_UPLOAD_COMPLETE","Upload complete!" );
			LanguageText.Add( "MNU_DEMO_LIMIT","The LT version only allows {0} local models!" );
			LanguageText.Add( "MNU_QUALITY","Shader:" );
			LanguageText.Add( "MNU_QUALITY_PROMPT", "Please select options");
			LanguageText.Add( "MNU_FPS","Show FPS:" );
			LanguageText.Add( "MNU_SOUND","Click sounds:" );
			LanguageText.Add( "MNU_YES","Yes" );
			LanguageText.Add( "MNU_NO","No" );
			LanguageText.Add( "MNU_QUALITY2","Graphics: Simple" );
			LanguageText.Add( "MNU_QUALITY3","Graphics: Physical Based" );
			LanguageText.Add( "MNU_QUALITY1","Graphics: Simulated (MatCap)" );
			LanguageText.Add( "MNU_QUALITY4","Graphics: Double sided" );
			LanguageText.Add( "MNU_QUALITY5","Graphics: Flat" );
			LanguageText.Add( "MNU_QUALITYLEVEL1","Quality: Fastest" );
			LanguageText.Add( "MNU_QUALITYLEVEL2","Quality: Fast" );
			LanguageText.Add( "MNU_QUALITYLEVEL3","Quality: Simple" );
			LanguageText.Add( "MNU_QUALITYLEVEL4","Quality: Beautiful" );
			LanguageText.Add( "MNU_QUALITYLEVEL5","Quality: Phantastic" );
			LanguageText.Add( "MNU_NORMAL1","Don't smooth normals" );
			LanguageText.Add( "MNU_NORMAL2","Smooth normals 30°" );
			LanguageText.Add( "MNU_NORMAL3","Smooth normals 60°" );
			LanguageText.Add( "MNU_NORMAL4","Smooth normals 90°" );
			// The collision texts sit before MNU_FULLSCREEN here, unlike in the German branch; Add
			// order has no effect on lookups, so position within a branch carries no meaning.
			LanguageText.Add( "MNU_COLLISION_MESH", "Collision: Mesh");
			LanguageText.Add( "MNU_COLLISION_OCTREE", "Collision: Octree");
			LanguageText.Add( "MNU_FULLSCREEN","Fullscreen" );
			LanguageText.Add( "MNU_WINDOW","Window" );
			LanguageText.Add( "MNU_BG", "Background:" );
			LanguageText.Add( "MNU_BG_BLUE","Blue" );
			LanguageText.Add( "MNU_BG_BLACK", "Black" );
			LanguageText.Add( "MNU_LOGIN_ERROR", "Wrong credentials - please verify your input or use the demo account!");
			LanguageText.Add( "MNU_LOGIN_SERVER_ERROR", "Invalid server!");
			LanguageText.Add( "COPY_TO_CLIPBOARD", "Copy ThreeJS-URL");
			LanguageText.Add( "MSG_COPY_TO_CLIPBOARD", "Url copied to clipboard");
			LanguageText.Add( "ERR_LOAD1","Couldnt load resource (assetBundle==null)" );
			LanguageText.Add( "ERR_LOAD2","Couldnt load resource" );
			LanguageText.Add( "GUI_ROOT", "Show entire model" );
			LanguageText.Add( "GUI_PARENT", "Show parent" );
			LanguageText.Add( "GUI_CHILD", "Show details ({0})" );
			LanguageText.Add( "GUI_BROWSE", "Model tree" );
	        LanguageText.Add( "GUI_ADD", "Add item to shopping cart ({0})" );
			LanguageText.Add( "GUI_RENDERMODE","Change selection mode to opaque/transparent" );
			LanguageText.Add( "GUI_SELECTMODE","Change selection mode to highlight (green)" );
			LanguageText.Add( "GUI_RESETCAM","Zoom all" );
			LanguageText.Add( "GUI_FULLSCREEN","Fullscreen mode ({0}x{1})" );
			LanguageText.Add( "GUI_WINDOW","Window mode" );
			LanguageText.Add( "GUI_FONT","Change font size" );
	        LanguageText.Add( "GUI_BASKET", "Show shopping cart ({0} items)" );
			LanguageText.Add( "GUI_BASKET_EMPTY", "Your shopping cart is empty" );
			LanguageText.Add( "GUI_LIST","Show/hide list" );
			LanguageText.Add( "GUI_FOCUS","Zoom selected assembly/part" );
	 	        // Leading whitespace differs from line to line, but the key strings themselves
	 	        // contain no spaces.
	 	        LanguageText.Add( "GUI_AR","Live camera (AR)" );
 			LanguageText.Add( "GUI_SEARCH", "Search" );
		        LanguageText.Add( "GUI_LOAD", "Load" );
	 	        LanguageText.Add( "GUI_HELP","Show online help" );
			LanguageText.Add( "GUI_MENU", "Main menu " );
			LanguageText.Add( "GUI_MENU_BTN", "<<< Menu " );
     			LanguageText.Add( "GUI_ATTACHMENT", "Available documents");
			LanguageText.Add( "GUI_ADDED_TO_BASKET", "{0} added to shopping cart!" );
			LanguageText.Add( "GUI_OPTION","Options" );
		    LanguageText.Add( "GUI_SSAO_ON","Enable image effect" );
			LanguageText.Add( "GUI_SSAO_OFF","Disable image effect" );
			// Here RESOLUTION_CHANGED is added among the GUI entries instead of under misc; any
			// position works as long as it is added once.
			LanguageText.Add( "RESOLUTION_CHANGED", "Screen resolution changed to " );

			// basket
			LanguageText.Add( "BASKET_CNT", "Count" );
			// Basket keys mirror the German branch one for one, so each basket label resolves in
			// both languages.
			LanguageText.Add( "BASKET_NUM", "Order Number" );
			LanguageText.Add( "BASKET_DESC", "Description" );
			LanguageText.Add( "BASKET_VOL", "Dimension" );
			LanguageText.Add( "BASKET_WGT", "Weight" );
			LanguageText.Add( "BASKET_MAIL", "Mail shopping cart to" );
			LanguageText.Add( "BASKET_MAIL_CC", "Please enter your mail address and confirm this order:" );
			LanguageText.Add( "BASKET_CONFIRM", "I hereby affirm the accuracy and completeness of this order!" );
			LanguageText.Add( "BASKET_ORDER_SEND", "Your order has been sen!" );
			LanguageText.Add( "BASKET_MAIL_SEND", "Send mail to {0}!" );
		    LanguageText.Add( "BASKET_DELETE_ITEM", "Do you want to remove this article?" );
			LanguageText.Add( "BASKET_DELETE", "Delete" );
			LanguageText.Add( "BASKET_EMPTY", "Do you want to empty the entire shopping cart?" );
			LanguageText.Add( "BASKET_DLG", "Confirmation" );
			LanguageText.Add( "BASKET_ACTION", "Action" );
			LanguageText.Add( "BASKET_ORDER", "Order" );

			// misc
	    	LanguageText.Add( "GUI_UPDATE", "Update" );
			LanguageText.Add( "GUI_BACK", "Back" );
      		LanguageText.Add( "GUI_CANCEL", "Cancel" );
			LanguageText.Add( "GUI_SHOW","Show" );
			LanguageText.Add( "GUI_HIDE","Hide" );
			LanguageText.Add( "SEARCH_PROMPT","(Search value)" );
			LanguageText.Add( "DS_WWW","Internet" );
			LanguageText.Add( "DS_FILE","HD/SD" );
			LanguageText.Add("DS_CACHE", "Cache");
	    	LanguageText.Add("PB_DATA", "data");
	        LanguageText.Add("PB_SCENE", "scene");
			LanguageText.Add("PB_ATTACHMENT", "attachments");
			LanguageText.Add( "PATENTS", "Protected by one or more of the following patents:\n\tCH 706 063, CH706 066, DE102013001630\nOther patents pending." );
			LanguageText.Add( "AR_FOCUS_LOST", "Image target not found!" );
			LanguageText.Add("ANDROID_CLEAN_UP", "Clean up");
			LanguageText.Add( "ANDROID_WAIT", "Please wait...");
			LanguageText.Add("ANDROID_AR", "Augmented reality (experimental)");
            LanguageText.Add("CONFIRM_Caption", "Confirmation");

			LanguageText.Add( "MSG_DELETE","Are you sure you want to remove this model?" );
			LanguageText.Add( "MSG_DELETE_ONLINE","Are you sure you want to remove this model from the server?" );
			LanguageText.Add( "MSG_DELETE_LOCAL","Are you sure you want to delete the downloaded model?" );
			LanguageText.Add( "MSG_CONFIRM_UPLOAD","Are you sure you want to upload this model to the server?" );
			LanguageText.Add( "MSG_INPUT_PROMPT","Enter text..." );
			LanguageText.Add( "MSG_HINT","Hint" );
			LanguageText.Add( "MSG_TOO_MANY_INSTANCES","Model contains over 250 assemblies/parts. Loading will take some time or even be impossible on mobile devices" );
			LanguageText.Add( "MSG_MAX_FILESIZE", "Max. file size limit (128MB) exceeded" );
 			// RENDERMODE_0 and RENDERMODE_1 match the German branch's 0-based numbering.
 			LanguageText.Add( "RENDERMODE_0","Solid" );
			LanguageText.Add( "RENDERMODE_1","Transparent" );

			// search
			LanguageText.Add( "MNU_SEARCH0","Description" );
			LanguageText.Add( "MNU_SEARCH1","Order#" );
			LanguageText.Add( "MNU_SEARCH2","GUID" );
			LanguageText.Add( "MSG_SEARCH_FOUND","{0} assemblies found!" );
			LanguageText.Add( "MSG_SEARCH_NOT_FOUND","No assembly found!" );
            // MSG_RESTART is added under search here; position again has no effect on lookups.
            LanguageText.Add( "MSG_RESTART","Please restart application to apply changes!" );

			// pdf rendering
			LanguageText.Add("PDF_PREV", "Previous");
			LanguageText.Add("PDF_NEXT", "Next");
 			LanguageText.Add("PDF_ENTIRE_PAGE", "Entire page");
			LanguageText.Add("PDF_ERROR", "Could not load PDF document");

		}
    }

}
