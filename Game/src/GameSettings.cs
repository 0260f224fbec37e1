/*
 * Holds the game's user preferences as public static fields and saves them to, and loads them
 * from, a GameSettings.xml file in the directory given by FileManager.GetAppDataDir. Read first
 * resets everything through DefaultData, then loads the file and overwrites each field from its
 * own element under the GameSettings root, with a per-field fallback when that element is missing
 * or cannot be parsed. Write builds a fresh document from the current field values and replaces
 * the file. All state is static and shared, so Read has to run before the values are used, and
 * Write has to run after changes if they are to persist.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Xml;
using System.IO;

/// <summary>
/// Has only static members, so every caller reads and writes one shared set of settings, and each
/// Read or Write acts on that set.
/// </summary>
public class GameSettings {

	/// <summary>
	/// Taken once, when the class is first used. The file name is appended with plain
	/// concatenation, so the file lands inside that directory only if the returned path ends with a
	/// separator.
	/// </summary>
	private static string fp = FileManager.GetAppDataDir();

	public static bool universalUnlock;
	
	/// <summary>
	/// FullScreenRes is kept as text. DefaultData fills it in the form width, then "x", then
	/// height, for example "1920x1080".
	/// </summary>
	public static bool fullScreen;
	public static string fullScreenRes;
	/// <summary>
	/// A file that lacks DisplayNumber falls back to 0. DefaultData does not assign this field, so
	/// when no file can be read it keeps whatever value it already had.
	/// </summary>
	public static int displayNumber;
	public static int windowWidth;
	public static int windowHeight;
	
	public static bool pointLights;
	public static bool trails;
	public static bool smallExplosions;
	
	/// <summary>
	/// The volumes are read with float.Parse and stored without clamping, so any finite number in
	/// the file, even one outside 0 to 1, becomes the live value.
	/// </summary>
	public static float globalVolume;
	public static float soundEffectsVolume;
	public static float musicVolume;
	public static bool mute;
	public static bool muteMusic;
	public static string customDataPath;

	public static string userName;
	public static string groupName;

	public static string lastLoadFileDir;
	public static string latestChanges;

	public static bool licenseAccepted;
	public static bool onlineLicenseAccepted;
	public static bool demoScreenSeen;

	public static bool synchronousLoad;

	public static bool shownCN;

	/// <summary>
	/// Read and DefaultData both replace this list with a new instance rather than clearing it, so
	/// a reference to the old list taken before a Read no longer reflects the settings.
	/// </summary>
	public static List<int> dontShowAgainDialogIDs = new List<int>();

	public static bool checkForUpdate;
	public static bool skipSplash;
	public static bool noTags;

	public static int gameEventsMode;

	public static string mapEmail;

	/// <summary>
	/// These panel and sort selectors are plain ints with a fallback of 0. Their meaning belongs to
	/// the code that uses them.
	/// </summary>
	public static int mainMenuPanel;
	public static int storyPanel;
	public static int inceptionPanel;
	public static int simulacrumPanel;
	public static int exchangePanel;
	public static bool exchangeGridView;

	public static int sortLoadSave;
	public static int sortShipEditor;
	public static int sortEditor;
	public static int sortFinalized;

	public static bool mh_favoriteFilter;
	public static bool mh_inprogressFilter;
	public static bool mh_completedFilter;
	public static bool mh_notPlayedFilter;
	public static bool mh_downloadedFilter;
	/// <summary>
	/// The numeric-looking filters in this group (start number, sizes, rating limits) are kept as
	/// the raw element text and are not parsed here. Any validation happens where they are used.
	/// </summary>
	public static string mh_textFilter;
	public static string mh_startNum;
	public static string mh_minWidth;
	public static string mh_maxWidth;
	public static string mh_minHeight;
	public static string mh_maxHeight;
	public static string mh_minRating;
	public static bool mh_myRatingsFilter;
	public static string mh_minNumRatings;
	public static int mh_sortBy;
	public static bool mh_reverseSort;
	public static bool mh_mapTypeSim;
	public static bool mh_mapTypeCustom;

	public static bool ms_favoriteFilter;
	public static bool ms_inprogressFilter;
	public static bool ms_completedFilter;
	public static bool ms_notPlayedFilter;
	public static string ms_textFilter;
	public static string ms_startNum;
	public static string ms_minRating;
	public static bool ms_myRatingsFilter;
	public static string ms_minNumRatings;
	public static int ms_sortBy;
	public static bool ms_reverseSort;

	public static string missionMakerData;

	/// <summary>
	/// Stored in the file as an integer count of tenths under UIScaleI, not as a float. Read clamps
	/// it to the range 0.1 to 4.0.
	/// </summary>
	public static float uiscale;
	public static float uilean;
	public static bool dragDropButtons;
	public static bool creepified;
	public static bool healthColoring;
	/// <summary>
	/// The initializer only covers the time before the first Read. DefaultData and the FilterScores
	/// fallback both set it to true as well.
	/// </summary>
	public static bool filterScores = true;
	public static bool instantDialogs;
	public static bool shipInfoOnMouseOver;
	public static Color cnPaintColor;
	public static Color cnBackgroundColor;
	public static Color cnGridColor;

	public static bool inceptionUnlocked;
	public static bool simulacrumUnlocked;
	public static bool exchangeUnlocked;
	public static bool shipEditorUnlocked;
	public static bool missionEditorUnlocked;

	/// <summary>
	/// The initializer matches both the DefaultData value and the Read fallback, so the field is 90
	/// unless the file holds a parsable hqAlarmInterval.
	/// </summary>
	public static int hqAlarmInterval = 90;

	/// <summary>
	/// Loading happens in three stages. Defaults are applied first, then the raw file text is read,
	/// then it is parsed as XML. An unreadable file or unparsable XML leaves the defaults in place.
	/// Once parsing succeeds, each setting is looked up on its own, so one bad element affects only
	/// its own field.
	/// </summary>
	public static void Read() {
		// Runs before any file access so that every field DefaultData covers has a known value
		// even if the file is absent. The read-failure branch then calls it a second time.
		DefaultData ();
		string settingsData;
		
		try {
			// Any failure, such as a missing file, a missing directory or a denied access, is
			// caught, and settingsData is set to null, which skips all parsing below.
			settingsData = System.IO.File.ReadAllText(fp + "GameSettings.xml");
		} catch (Exception) {
			settingsData = null;
			DefaultData();
		}
		
		
		if (settingsData != null) {
			XmlDocument settingsDoc;
			
			try {
				settingsDoc = new XmlDocument ();
				// With no resolver, the document does not fetch external DTDs or entities while it
				// loads. Settings come only from the file's own text.
				settingsDoc.XmlResolver = null;
				settingsDoc.LoadXml (settingsData);
			} catch (Exception) {
				// Malformed XML resets the fields and returns at once, so nothing in a partly
				// readable file is applied.
				DefaultData ();
				return;
			}
			
			XmlNode node;
			
			try {
				// Each lookup is an absolute XPath under the GameSettings root. Element order in
				// the file does not matter, and if an element appears twice the first one wins.
				// When the element is missing, node is null and reading InnerText throws, which
				// sends control to the catch and its fallback.
				node = settingsDoc.SelectSingleNode("/GameSettings/UniversalUnlock");
				// Only the exact text "True" gives true. "true", "1" and an empty element all read
				// as false without reaching the catch, so the catch value applies only when the
				// element is absent.
				universalUnlock = node.InnerText == "True";
			}
			catch (Exception) {
				universalUnlock = false;
			}
			node = null;
			
			try {
				node = settingsDoc.SelectSingleNode("/GameSettings/FullScreen");
				fullScreen = node.InnerText == "True";
			} catch (Exception) {
				// The fallback here is true, unlike the false that DefaultData sets. A file that
				// exists but lacks FullScreen therefore starts full screen, while a missing file
				// does not.
				fullScreen = true;
			}
			node = null;
			
			try {
				node = settingsDoc.SelectSingleNode("/GameSettings/FullScreenRes");
				fullScreenRes = node.InnerText;
			} catch (Exception) {
				fullScreenRes = String.Empty;
			}
			node = null;
			
			try {
				node = settingsDoc.SelectSingleNode("/GameSettings/DisplayNumber");
				// int.Parse throws on empty, non-numeric or out-of-range text such as "2.5" or
				// "99999999999", so all of these select the fallback of 0.
				displayNumber = int.Parse(node.InnerText);
			} catch (Exception) {
				displayNumber = 0;
			}
			node = null;
			
			try {
				node = settingsDoc.SelectSingleNode("/GameSettings/WindowWidth");
				windowWidth = int.Parse (node.InnerText);
			} catch (Exception) {
				// These window fallbacks are fixed at 1024 by 720 whatever the monitor size. The
				// monitor-based choice in DefaultData applies only when no file is read.
				windowWidth = 1024;
			}
			node = null;
			
			try {
				node = settingsDoc.SelectSingleNode("/GameSettings/WindowHeight");
				windowHeight = int.Parse (node.InnerText);
			} catch (Exception) {
				windowHeight = 720;
			}
			node = null;
			
			try {
				node = settingsDoc.SelectSingleNode("/GameSettings/PointLights");
				pointLights = node.InnerText == "True";
			} catch (Exception) {
				pointLights = true;
			}
			node = null;
			
			try {
				node = settingsDoc.SelectSingleNode("/GameSettings/Trails");
				trails = node.InnerText == "True";
			} catch (Exception) {
				trails = true;
			}
			node = null;
			
			try {
				node = settingsDoc.SelectSingleNode("/GameSettings/SmallExplosions");
				smallExplosions = node.InnerText == "True";
			} catch (Exception) {
				smallExplosions = true;
			}
			node = null;
			
			try {
				node = settingsDoc.SelectSingleNode("/GameSettings/GlobalVolume");
				// float.Parse uses the current culture. A value such as "0.5" written under a
				// culture that uses a decimal point may fail to parse, or be read differently,
				// under a culture that uses a comma, and then the fallback of 1.0 applies.
				globalVolume = float.Parse (node.InnerText);
			} catch (Exception) {
				globalVolume = 1.0f;
			}
			node = null;
			
			try {
				node = settingsDoc.SelectSingleNode("/GameSettings/SoundEffectsVolume");
				soundEffectsVolume = float.Parse (node.InnerText);
			} catch (Exception) {
				soundEffectsVolume = 1.0f;
			}
			node = null;
			
			try {
				node = settingsDoc.SelectSingleNode("/GameSettings/MusicVolume");
				musicVolume = float.Parse (node.InnerText);
			} catch (Exception) {
				musicVolume = 0.75f;
			}
			node = null;
			
			try {
				node = settingsDoc.SelectSingleNode("/GameSettings/Mute");
				mute = node.InnerText == "True";
			} catch (Exception) {
				mute = false;
			}
			node = null;
			
			try {
				node = settingsDoc.SelectSingleNode("/GameSettings/MuteMusic");
				muteMusic = node.InnerText == "True";
			} catch (Exception) {
				muteMusic = false;
			}
			node = null;
			
			try {
				node = settingsDoc.SelectSingleNode("/GameSettings/CustomDataPath");
				customDataPath = node.InnerText;
			} catch (Exception) {
				customDataPath = String.Empty;
			}
			node = null;
			
			try {
				node = settingsDoc.SelectSingleNode("/GameSettings/DontShowAgainDialogIDs");
				// The element text is expected as comma-separated integers. If XMLHelper cannot
				// turn it into an int array, the exception leads to an empty list, and every
				// dialog is shown again.
				dontShowAgainDialogIDs = new List<int>(XMLHelper.GetIntArrayFromCSV(node.InnerText));
			} catch (Exception) {
				dontShowAgainDialogIDs = new List<int>();
			}
			node = null;
			
			try {
				node = settingsDoc.SelectSingleNode("/GameSettings/UserName");
				userName = node.InnerText;
			} catch (Exception) {
				userName = String.Empty;
			}
			node = null;
			
			try {
				node = settingsDoc.SelectSingleNode("/GameSettings/GroupName");
				groupName = node.InnerText;
			} catch (Exception) {
				groupName = String.Empty;
			}
			node = null;
			
			try {
				node = settingsDoc.SelectSingleNode("/GameSettings/LastLoadFileDir");
				lastLoadFileDir = node.InnerText;
			} catch (Exception) {
				lastLoadFileDir = String.Empty;
			}
			node = null;
			
			try {
				node = settingsDoc.SelectSingleNode("/GameSettings/LatestChanges");
				// String settings take InnerText as it stands, so an empty element yields an empty
				// string rather than the fallback. The fallback applies only when the element is
				// missing.
				latestChanges = node.InnerText;
			} catch (Exception) {
				latestChanges = String.Empty;
			}
			node = null;
			
			try {
				node = settingsDoc.SelectSingleNode("/GameSettings/LicenseAccepted");
				licenseAccepted = node.InnerText == "True";
			} catch (Exception) {
				licenseAccepted = false;
			}
			node = null;
			
			try {
				node = settingsDoc.SelectSingleNode("/GameSettings/OnlineLicenseAccepted");
				onlineLicenseAccepted = node.InnerText == "True";
			} catch (Exception) {
				onlineLicenseAccepted = false;
			}
			node = null;
			
			try {
				node = settingsDoc.SelectSingleNode("/GameSettings/DemoScreenSeen");
				demoScreenSeen = node.InnerText == "True";
			} catch (Exception) {
				demoScreenSeen = false;
			}
			node = null;
			
			try {
				node = settingsDoc.SelectSingleNode("/GameSettings/SynchronousLoad");
				synchronousLoad = node.InnerText == "True";
			} catch (Exception) {
				synchronousLoad = false;
			}
			node = null;
			
			try {
				node = settingsDoc.SelectSingleNode("/GameSettings/ShownCN");
				shownCN = node.InnerText == "True";
			} catch (Exception) {
				shownCN = false;
			}
			node = null;
			
			try {
				node = settingsDoc.SelectSingleNode("/GameSettings/CheckForUpdate");
				// A missing CheckForUpdate element falls back to true. DefaultData also uses true
				// here, so update checks are on unless the file holds anything other than the
				// exact text "True" for this element.
				checkForUpdate = node.InnerText == "True";
			} catch (Exception) {
				checkForUpdate = true;
			}
			node = null;
			
			try {
				node = settingsDoc.SelectSingleNode("/GameSettings/SkipSplash");
				skipSplash = node.InnerText == "True";
			} catch (Exception) {
				skipSplash = false;
			}
			node = null;
			
			try {
				node = settingsDoc.SelectSingleNode("/GameSettings/NoTags");
				noTags = node.InnerText == "True";
			} catch (Exception) {
				noTags = false;
			}
			node = null;
			
			try {
				node = settingsDoc.SelectSingleNode("/GameSettings/GameEventsMode");
				gameEventsMode = int.Parse(node.InnerText);
			} catch (Exception) {
				gameEventsMode = 0;
			}
			node = null;
			
			try {
				node = settingsDoc.SelectSingleNode("/GameSettings/MapEmail");
				mapEmail = node.InnerText;
			} catch (Exception) {
				mapEmail = String.Empty;
			}
			node = null;
			
			try {
				node = settingsDoc.SelectSingleNode("/GameSettings/MainMenuPanel");
				mainMenuPanel = int.Parse(node.InnerText);
			} catch (Exception) {
				mainMenuPanel = 0;
			}
			node = null;
			
			try {
				node = settingsDoc.SelectSingleNode("/GameSettings/StoryPanel");
				storyPanel = int.Parse(node.InnerText);
			} catch (Exception) {
				storyPanel = 0;
			}
			node = null;
			
			try {
				node = settingsDoc.SelectSingleNode("/GameSettings/InceptionPanel");
				inceptionPanel = int.Parse(node.InnerText);
			} catch (Exception) {
				inceptionPanel = 0;
			}
			node = null;
			
			try {
				node = settingsDoc.SelectSingleNode("/GameSettings/SimulacrumPanel");
				simulacrumPanel = int.Parse(node.InnerText);
			} catch (Exception) {
				simulacrumPanel = 0;
			}
			node = null;
			
			try {
				node = settingsDoc.SelectSingleNode("/GameSettings/ExchangePanel");
				exchangePanel = int.Parse(node.InnerText);
			} catch (Exception) {
				exchangePanel = 0;
			}
			node = null;

			try {
				node = settingsDoc.SelectSingleNode("/GameSettings/ExchangeGridView");
				exchangeGridView = node.InnerText == "True";
			} catch (Exception) {
				exchangeGridView = false;
			}
			node = null;
			
			try {
				node = settingsDoc.SelectSingleNode("/GameSettings/SortLoadSave");
				sortLoadSave = int.Parse(node.InnerText);
			} catch (Exception) {
				sortLoadSave = 0;
			}
			node = null;
			
			try {
				node = settingsDoc.SelectSingleNode("/GameSettings/SortEditor");
				sortEditor = int.Parse(node.InnerText);
			} catch (Exception) {
				sortEditor = 0;
			}
			node = null;
			
			try {
				node = settingsDoc.SelectSingleNode("/GameSettings/SortFinalized");
				sortFinalized = int.Parse(node.InnerText);
			} catch (Exception) {
				sortFinalized = 0;
			}
			node = null;
			
			try {
				node = settingsDoc.SelectSingleNode("/GameSettings/SortShipEditor");
				sortShipEditor = int.Parse(node.InnerText);
			} catch (Exception) {
				sortShipEditor = 0;
			}
			node = null;
			
			try {
				node = settingsDoc.SelectSingleNode("/GameSettings/mh_favoriteFilter");
				// The boolean filters in this group fall back to false when absent. DefaultData
				// does not set them, so on a run with no readable file they keep their earlier
				// values.
				mh_favoriteFilter = node.InnerText == "True";
			} catch (Exception) {
				mh_favoriteFilter = false;
			}
			node = null;
			
			try {
				node = settingsDoc.SelectSingleNode("/GameSettings/mh_inprogressFilter");
				mh_inprogressFilter = node.InnerText == "True";
			} catch (Exception) {
				mh_inprogressFilter = false;
			}
			node = null;
			
			try {
				node = settingsDoc.SelectSingleNode("/GameSettings/mh_completedFilter");
				mh_completedFilter = node.InnerText == "True";
			} catch (Exception) {
				mh_completedFilter = false;
			}
			node = null;
			
			try {
				node = settingsDoc.SelectSingleNode("/GameSettings/mh_notPlayedFilter");
				mh_notPlayedFilter = node.InnerText == "True";
			} catch (Exception) {
				mh_notPlayedFilter = false;
			}
			node = null;
			
			try {
				node = settingsDoc.SelectSingleNode("/GameSettings/mh_downloadedFilter");
				mh_downloadedFilter = node.InnerText == "True";
			} catch (Exception) {
				mh_downloadedFilter = false;
			}
			node = null;
			
			try {
				node = settingsDoc.SelectSingleNode("/GameSettings/mh_textFilter");
				mh_textFilter = node.InnerText;
			} catch (Exception) {
				mh_textFilter = String.Empty;
			}
			node = null;
			
			try {
				node = settingsDoc.SelectSingleNode("/GameSettings/mh_startNum");
				mh_startNum = node.InnerText;
			} catch (Exception) {
				mh_startNum = String.Empty;
			}
			node = null;
			
			try {
				node = settingsDoc.SelectSingleNode("/GameSettings/mh_minWidth");
				mh_minWidth = node.InnerText;
			} catch (Exception) {
				mh_minWidth = String.Empty;
			}
			node = null;
			
			try {
				node = settingsDoc.SelectSingleNode("/GameSettings/mh_maxWidth");
				mh_maxWidth = node.InnerText;
			} catch (Exception) {
				mh_maxWidth = String.Empty;
			}
			node = null;
			
			try {
				node = settingsDoc.SelectSingleNode("/GameSettings/mh_minHeight");
				mh_minHeight = node.InnerText;
			} catch (Exception) {
				mh_minHeight = String.Empty;
			}
			node = null;
			
			try {
				node = settingsDoc.SelectSingleNode("/GameSettings/mh_maxHeight");
				mh_maxHeight = node.InnerText;
			} catch (Exception) {
				mh_maxHeight = String.Empty;
			}
			node = null;
			
			try {
				node = settingsDoc.SelectSingleNode("/GameSettings/mh_minRating");
				// A missing element still ends in an empty-string fallback. Unlike the neighboring
				// blocks, node is not reset afterwards, but the next block assigns it again before
				// using it.
				mh_minRating = node.InnerText;
			} catch (Exception) {
				mh_minRating = String.Empty;
			}
			
			try {
				node = settingsDoc.SelectSingleNode("/GameSettings/mh_myRatingsFilter");
				mh_myRatingsFilter = node.InnerText == "True";
			} catch (Exception) {
				mh_myRatingsFilter = false;
			}
			node = null;
			
			node = null;
			
			try {
				node = settingsDoc.SelectSingleNode("/GameSettings/mh_minNumRatings");
				mh_minNumRatings = node.InnerText;
			} catch (Exception) {
				mh_minNumRatings = String.Empty;
			}
			node = null;
			
			try {
				node = settingsDoc.SelectSingleNode("/GameSettings/mh_sortBy");
				mh_sortBy = int.Parse(node.InnerText);
			} catch (Exception) {
				mh_sortBy = 0;
			}
			node = null;
			
			try {
				node = settingsDoc.SelectSingleNode("/GameSettings/mh_reverseSort");
				mh_reverseSort = node.InnerText == "True";
			} catch (Exception) {
				mh_reverseSort = false;
			}
			node = null;
			
			try {
				node = settingsDoc.SelectSingleNode("/GameSettings/mh_mapTypeSim");
				mh_mapTypeSim = node.InnerText == "True";
			} catch (Exception) {
				// Both map-type flags fall back to true, so with no stored choice the list
				// includes both map types.
				mh_mapTypeSim = true;
			}
			node = null;
			
			try {
				node = settingsDoc.SelectSingleNode("/GameSettings/mh_mapTypeCustom");
				mh_mapTypeCustom = node.InnerText == "True";
			} catch (Exception) {
				mh_mapTypeCustom = true;
			}
			node = null;
			
			try {
				node = settingsDoc.SelectSingleNode("/GameSettings/ms_favoriteFilter");
				ms_favoriteFilter = node.InnerText == "True";
			} catch (Exception) {
				ms_favoriteFilter = false;
			}
			node = null;
			
			try {
				node = settingsDoc.SelectSingleNode("/GameSettings/ms_inprogressFilter");
				ms_inprogressFilter = node.InnerText == "True";
			} catch (Exception) {
				ms_inprogressFilter = false;
			}
			node = null;
			
			try {
				node = settingsDoc.SelectSingleNode("/GameSettings/ms_completedFilter");
				ms_completedFilter = node.InnerText == "True";
			} catch (Exception) {
				ms_completedFilter = false;
			}
			node = null;
			
			try {
				node = settingsDoc.SelectSingleNode("/GameSettings/ms_notPlayedFilter");
				ms_notPlayedFilter = node.InnerText == "True";
			} catch (Exception) {
				ms_notPlayedFilter = false;
			}
			node = null;
			
			try {
				node = settingsDoc.SelectSingleNode("/GameSettings/ms_textFilter");
				ms_textFilter = node.InnerText;
			} catch (Exception) {
				ms_textFilter = String.Empty;
			}
			node = null;
			
			try {
				node = settingsDoc.SelectSingleNode("/GameSettings/ms_startNum");
				ms_startNum = node.InnerText;
			} catch (Exception) {
				ms_startNum = String.Empty;
			}
			node = null;
			
			try {
				node = settingsDoc.SelectSingleNode("/GameSettings/ms_minRating");
				ms_minRating = node.InnerText;
			} catch (Exception) {
				ms_minRating = String.Empty;
			}
			node = null;
			
			try {
				node = settingsDoc.SelectSingleNode("/GameSettings/ms_myRatingsFilter");
				ms_myRatingsFilter = node.InnerText == "True";
			} catch (Exception) {
				ms_myRatingsFilter = false;
			}
			node = null;
			
			try {
				node = settingsDoc.SelectSingleNode("/GameSettings/ms_minNumRatings");
				ms_minNumRatings = node.InnerText;
			} catch (Exception) {
				ms_minNumRatings = String.Empty;
			}
			node = null;
			
			try {
				node = settingsDoc.SelectSingleNode("/GameSettings/ms_sortBy");
				ms_sortBy = int.Parse(node.InnerText);
			} catch (Exception) {
				ms_sortBy = 0;
			}
			node = null;
			
			try {
				node = settingsDoc.SelectSingleNode("/GameSettings/ms_reverseSort");
				ms_reverseSort = node.InnerText == "True";
			} catch (Exception) {
				ms_reverseSort = false;
			}
			node = null;
			
			try {
				node = settingsDoc.SelectSingleNode("/GameSettings/MissionMakerData");
				missionMakerData = node.InnerText;
			} catch (Exception) {
				missionMakerData = String.Empty;
			}
			node = null;
			

			try {
				node = settingsDoc.SelectSingleNode("/GameSettings/UIScaleI");
				// Example: a stored 12 gives 1.2. A stored 50 gives 5.0, which is clamped to 4.0.
				// A stored 0 or any negative value gives at most 0, which is raised to 0.1.
				// Non-integer text such as "1.5" fails int.Parse and gives 1.0.
				uiscale = int.Parse(node.InnerText) * 0.1f;
				if (uiscale > 4.0f) {
					uiscale = 4.0f;
				} else if (uiscale < 0.1) {
					uiscale = 0.1f;
				}
			} catch (Exception) {
				uiscale = 1.0f;
			}
			node = null;

			try {
				node = settingsDoc.SelectSingleNode("/GameSettings/UILean");
				// The fallback -45 matches DefaultData. The value is not range-checked, so any
				// parsable float is accepted.
				uilean = float.Parse(node.InnerText);
			} catch (Exception) {
				uilean = -45.0f;
			}
			node = null;
			
			try {
				node = settingsDoc.SelectSingleNode("/GameSettings/Creepified");
				creepified = node.InnerText == "True";
			} catch (Exception) {
				// Creepified falls back to true when absent, unlike most other flags here, which
				// fall back to false.
				creepified = true;
			}
			node = null;
			
			try {
				node = settingsDoc.SelectSingleNode("/GameSettings/HealthColoring");
				healthColoring = node.InnerText == "True";
			} catch (Exception) {
				healthColoring = false;
			}
			node = null;
			
			try {
				node = settingsDoc.SelectSingleNode("/GameSettings/FilterScores");
				filterScores = node.InnerText == "True";
			} catch (Exception) {
				filterScores = true;
			}
			node = null;
			
			try {
				node = settingsDoc.SelectSingleNode("/GameSettings/InstantDialogs");
				instantDialogs = node.InnerText == "True";
			} catch (Exception) {
				instantDialogs = false;
			}
			node = null;
			
			try {
				node = settingsDoc.SelectSingleNode("/GameSettings/ShipInfoOnMouseOver");
				shipInfoOnMouseOver = node.InnerText == "True";
			} catch (Exception) {
				shipInfoOnMouseOver = false;
			}
			node = null;

			try {
				node = settingsDoc.SelectSingleNode("/GameSettings/DragDropButtons");
				dragDropButtons = node.InnerText == "True";
			} catch (Exception) {
				dragDropButtons = false;
			}
			node = null;

			try {
				// The three colors are read from child elements of the root through XMLHelper.
				// NodeExists is checked first, so an absent element takes the else branch without
				// needing an exception. A color element that exists but is malformed still goes to
				// the catch.
				node = settingsDoc.SelectSingleNode("/GameSettings");
				if (XMLHelper.NodeExists(node, "cnPaintColor")) {
					cnPaintColor = XMLHelper.ReadColorNode(node, "cnPaintColor");
				} else {
					cnGridColor = Color.white;
				}
			} catch (Exception) {
				cnGridColor = Color.white;
			}
			node = null;
			
			try {
				node = settingsDoc.SelectSingleNode("/GameSettings");
				if (XMLHelper.NodeExists(node, "cnBackgroundColor")) {
					cnBackgroundColor = XMLHelper.ReadColorNode(node, "cnBackgroundColor");
				} else {
					// Unity's three-argument Color constructor sets alpha to 1, so this is an
					// opaque color with red 0.75, green 0.8 and blue 0.7.
					cnBackgroundColor = new Color(0.75f, 0.8f, 0.7f);
				}
			} catch (Exception) {
				cnBackgroundColor = new Color(0.75f, 0.8f, 0.7f);
			}
			node = null;
			
			try {
				node = settingsDoc.SelectSingleNode("/GameSettings");
				if (XMLHelper.NodeExists(node, "cnGridColor")) {
					cnGridColor = XMLHelper.ReadColorNode(node, "cnGridColor");
				} else {
					// When cnGridColor is absent it becomes black. Because this block runs after
					// the cnPaintColor block, its outcome decides the final grid color.
					cnGridColor = Color.black;
				}
			} catch (Exception) {
				cnGridColor = Color.black;
			}
			node = null;

			try {
				// Each unlock flag is true only if the file says exactly "True". A missing element
				// leaves the feature locked.
				node = settingsDoc.SelectSingleNode("/GameSettings/InceptionUnlocked");
				inceptionUnlocked = node.InnerText == "True";
			} catch (Exception) {
				inceptionUnlocked = false;
			}
			node = null;
			
			try {
				node = settingsDoc.SelectSingleNode("/GameSettings/SimulacrumUnlocked");
				simulacrumUnlocked = node.InnerText == "True";
			} catch (Exception) {
				simulacrumUnlocked = false;
			}
			node = null;
			
			try {
				node = settingsDoc.SelectSingleNode("/GameSettings/ExchangeUnlocked");
				exchangeUnlocked = node.InnerText == "True";
			} catch (Exception) {
				exchangeUnlocked = false;
			}
			node = null;
			
			try {
				node = settingsDoc.SelectSingleNode("/GameSettings/ShipEditorUnlocked");
				shipEditorUnlocked = node.InnerText == "True";
			} catch (Exception) {
				shipEditorUnlocked = false;
			}
			node = null;
			
			try {
				node = settingsDoc.SelectSingleNode("/GameSettings/MissionEditorUnlocked");
				missionEditorUnlocked = node.InnerText == "True";
			} catch (Exception) {
				missionEditorUnlocked = false;
			}
			node = null;

			try {
				node = settingsDoc.SelectSingleNode("/GameSettings/hqAlarmInterval");
				// An unparsable interval resets to 90. Negative or zero values parse without error
				// and are kept as they are.
				hqAlarmInterval = int.Parse(node.InnerText);
			}
			catch (Exception) {
				hqAlarmInterval = 90;
			}
			node = null;
		}
	}
	
	/// <summary>
	/// Builds the whole document in memory before touching the disk, so a failure while serializing
	/// leaves the existing file alone. The file is then overwritten in one WriteAllText call.
	/// </summary>
	public static void Write() 
	{
		XmlDocument gameSettingsDoc = new XmlDocument();
		// The root element name has to stay GameSettings, because every XPath in Read starts with
		// /GameSettings. If it were renamed, every field would fall back on the next load.
		XmlElement rootNode = gameSettingsDoc.CreateElement("GameSettings");
		gameSettingsDoc.AppendChild(rootNode);

		// Each element name written here has to match the name Read looks up, including its case.
		// XPath matching is case-sensitive, so a mismatch would silently give the fallback on the
		// next load.
		XMLHelper.WriteNode(rootNode, "UniversalUnlock", universalUnlock);
		XMLHelper.WriteNode(rootNode, "FullScreen", fullScreen);
		XMLHelper.WriteNode(rootNode, "FullScreenRes", fullScreenRes);
		XMLHelper.WriteNode(rootNode, "DisplayNumber", displayNumber);
		XMLHelper.WriteNode(rootNode, "WindowWidth", windowWidth);
		XMLHelper.WriteNode(rootNode, "WindowHeight", windowHeight);

		XMLHelper.WriteNode(rootNode, "PointLights", pointLights);
		XMLHelper.WriteNode(rootNode, "Trails", trails);
		XMLHelper.WriteNode(rootNode, "SmallExplosions", smallExplosions);
		
		XMLHelper.WriteNode(rootNode, "GlobalVolume", globalVolume);
		XMLHelper.WriteNode(rootNode, "SoundEffectsVolume", soundEffectsVolume);
		XMLHelper.WriteNode(rootNode, "MusicVolume", musicVolume);
		XMLHelper.WriteNode(rootNode, "Mute", mute);
		XMLHelper.WriteNode(rootNode, "MuteMusic", muteMusic);
		XMLHelper.WriteNode(rootNode, "CustomDataPath", customDataPath);
		// The list is handed to XMLHelper as an array. Read expects the element's text in a form
		// that XMLHelper.GetIntArrayFromCSV can parse.
		XMLHelper.WriteNode(rootNode, "DontShowAgainDialogIDs", dontShowAgainDialogIDs.ToArray());

		XMLHelper.WriteNode(rootNode, "UserName", userName);
		XMLHelper.WriteNode(rootNode, "GroupName", groupName);

		XMLHelper.WriteNode(rootNode, "LastLoadFileDir", lastLoadFileDir);

		XMLHelper.WriteNode(rootNode, "LatestChanges", latestChanges);

		XMLHelper.WriteNode(rootNode, "LicenseAccepted", licenseAccepted);
		XMLHelper.WriteNode(rootNode, "OnlineLicenseAccepted", onlineLicenseAccepted);
		XMLHelper.WriteNode(rootNode, "DemoScreenSeen", demoScreenSeen);

		XMLHelper.WriteNode(rootNode, "SynchronousLoad", synchronousLoad);
		XMLHelper.WriteNode(rootNode, "ShownCN", shownCN);

		XMLHelper.WriteNode(rootNode, "CheckForUpdate", checkForUpdate);
		XMLHelper.WriteNode(rootNode, "SkipSplash", skipSplash);
		XMLHelper.WriteNode(rootNode, "NoTags", noTags);

		XMLHelper.WriteNode(rootNode, "GameEventsMode", gameEventsMode);

		XMLHelper.WriteNode(rootNode, "MapEmail", mapEmail);
		
		XMLHelper.WriteNode(rootNode, "MainMenuPanel", mainMenuPanel);
		XMLHelper.WriteNode(rootNode, "StoryPanel", storyPanel);
		XMLHelper.WriteNode(rootNode, "InceptionPanel", inceptionPanel);
		XMLHelper.WriteNode(rootNode, "SimulacrumPanel", simulacrumPanel);
		XMLHelper.WriteNode(rootNode, "ExchangePanel", exchangePanel);
		XMLHelper.WriteNode(rootNode, "ExchangeGridView", exchangeGridView);

		XMLHelper.WriteNode(rootNode, "SortLoadSave", sortLoadSave);
		XMLHelper.WriteNode(rootNode, "SortShipEditor", sortShipEditor);
		XMLHelper.WriteNode(rootNode, "SortEditor", sortEditor);
		XMLHelper.WriteNode(rootNode, "SortFinalized", sortFinalized);

		XMLHelper.WriteNode(rootNode, "mh_favoriteFilter", mh_favoriteFilter);
		XMLHelper.WriteNode(rootNode, "mh_inprogressFilter", mh_inprogressFilter);
		XMLHelper.WriteNode(rootNode, "mh_completedFilter", mh_completedFilter);
		XMLHelper.WriteNode(rootNode, "mh_notPlayedFilter", mh_notPlayedFilter);
		XMLHelper.WriteNode(rootNode, "mh_downloadedFilter", mh_downloadedFilter);
		XMLHelper.WriteNode(rootNode, "mh_textFilter", mh_textFilter);
		XMLHelper.WriteNode(rootNode, "mh_startNum", mh_startNum);
		XMLHelper.WriteNode(rootNode, "mh_minWidth", mh_minWidth);
		XMLHelper.WriteNode(rootNode, "mh_maxWidth", mh_maxWidth);
		XMLHelper.WriteNode(rootNode, "mh_minHeight", mh_minHeight);
		XMLHelper.WriteNode(rootNode, "mh_maxHeight", mh_maxHeight);
		XMLHelper.WriteNode(rootNode, "mh_minRating", mh_minRating);
		XMLHelper.WriteNode(rootNode, "mh_myRatingsFilter", mh_myRatingsFilter);
		XMLHelper.WriteNode(rootNode, "mh_minNumRatings", mh_minNumRatings);
		XMLHelper.WriteNode(rootNode, "mh_sortBy", mh_sortBy);
		XMLHelper.WriteNode(rootNode, "mh_reverseSort", mh_reverseSort);
		XMLHelper.WriteNode(rootNode, "mh_mapTypeSim", mh_mapTypeSim);
		XMLHelper.WriteNode(rootNode, "mh_mapTypeCustom", mh_mapTypeCustom);

		XMLHelper.WriteNode(rootNode, "ms_favoriteFilter", ms_favoriteFilter);
		XMLHelper.WriteNode(rootNode, "ms_inprogressFilter", ms_inprogressFilter);
		XMLHelper.WriteNode(rootNode, "ms_completedFilter", ms_completedFilter);
		XMLHelper.WriteNode(rootNode, "ms_notPlayedFilter", ms_notPlayedFilter);
		XMLHelper.WriteNode(rootNode, "ms_textFilter", ms_textFilter);
		XMLHelper.WriteNode(rootNode, "ms_startNum", ms_startNum);
		XMLHelper.WriteNode(rootNode, "ms_minRating", ms_minRating);
		XMLHelper.WriteNode(rootNode, "ms_myRatingsFilter", ms_myRatingsFilter);
		XMLHelper.WriteNode(rootNode, "ms_minNumRatings", ms_minNumRatings);
		XMLHelper.WriteNode(rootNode, "ms_sortBy", ms_sortBy);
		XMLHelper.WriteNode(rootNode, "ms_reverseSort", ms_reverseSort);

		XMLHelper.WriteNode(rootNode, "MissionMakerData", missionMakerData);

		// The scale is written as tenths, rounded to the nearest integer. For example, 1.25 gives
		// 12.5, which Mathf.RoundToInt rounds to 12 (it rounds halves to the nearest even number),
		// and that reads back as 1.2.
		XMLHelper.WriteNode(rootNode, "UIScaleI", Mathf.RoundToInt(uiscale * 10));
		XMLHelper.WriteNode(rootNode, "UILean", uilean);
		XMLHelper.WriteNode(rootNode, "DragDropButtons", dragDropButtons);
		XMLHelper.WriteNode(rootNode, "Creepified", creepified);
		XMLHelper.WriteNode(rootNode, "HealthColoring", healthColoring);
		XMLHelper.WriteNode(rootNode, "FilterScores", filterScores);
		XMLHelper.WriteNode(rootNode, "InstantDialogs", instantDialogs);
		XMLHelper.WriteNode(rootNode, "ShipInfoOnMouseOver", shipInfoOnMouseOver);
		// Colors go through the XMLHelper overload for Color, and Read uses the matching
		// ReadColorNode on the same element names.
		XMLHelper.WriteNode(rootNode, "cnPaintColor", cnPaintColor);
		XMLHelper.WriteNode(rootNode, "cnBackgroundColor", cnBackgroundColor);
		XMLHelper.WriteNode(rootNode, "cnGridColor", cnGridColor);

		XMLHelper.WriteNode(rootNode, "InceptionUnlocked", inceptionUnlocked);
		XMLHelper.WriteNode(rootNode, "SimulacrumUnlocked", simulacrumUnlocked);
		XMLHelper.WriteNode(rootNode, "ExchangeUnlocked", exchangeUnlocked);
		XMLHelper.WriteNode(rootNode, "ShipEditorUnlocked", shipEditorUnlocked);
		XMLHelper.WriteNode(rootNode, "MissionEditorUnlocked", missionEditorUnlocked);

		XMLHelper.WriteNode(rootNode, "hqAlarmInterval", hqAlarmInterval);

		// Saving to a StringWriter first yields the full XML text in memory. File I/O then happens
		// only inside the try below.
		StringWriter sw = new StringWriter();
		gameSettingsDoc.Save(sw);
		String XmlString = sw.ToString();
		
		try {
			// Creates the settings directory and any missing parents. If the directory already
			// exists, nothing changes, so a first run can save.
			System.IO.Directory.CreateDirectory(fp);
			System.IO.File.WriteAllText(fp + "GameSettings.xml", XmlString);
		} catch (Exception e) {
			// Failures are only logged, with the stack trace, and not rethrown. The caller gets no
			// sign that the settings were not saved, and the previous file, if any, stays as it
			// was.
			Debug.Log (e.StackTrace);
		}
	}
	
	/// <summary>
	/// Sets the values used when there is no readable file or no valid XML. Read calls it before
	/// parsing, so an element that fails in the file usually ends at its catch value instead. It
	/// does not assign every field, for example displayNumber, mainMenuPanel, lastLoadFileDir and
	/// latestChanges, so those keep their previous values.
	/// </summary>
	private static void DefaultData() {
		universalUnlock = false;
		
		fullScreen = false;
		// Uses the current screen resolution of the display, giving a string such as "2560x1440"
		// that is later saved in FullScreenRes.
		fullScreenRes = Screen.currentResolution.width + "x" + Screen.currentResolution.height;
		// Example: a monitor 1024 or fewer pixels wide gets a 1024 by 720 window. A 1920-wide
		// monitor takes the else branch and gets 1024 by 768.
		if (Screen.currentResolution.width <= 1024) {
			windowWidth = 1024;
			windowHeight = 720;
		} else {
			windowWidth = 1024;
			windowHeight = 768;
		}
		
		pointLights = true;
		trails = true;
		smallExplosions = true;
		
		globalVolume = 1.0f;
		soundEffectsVolume = 1.0f;
		musicVolume = 0.75f;
		mute = false;
		muteMusic = false;
		customDataPath = String.Empty;
		// A new, empty list, so no dialog starts as suppressed.
		dontShowAgainDialogIDs = new List<int>();

		userName = String.Empty;
		groupName = String.Empty;

		licenseAccepted = false;
		onlineLicenseAccepted = false;
		demoScreenSeen = false;

		synchronousLoad = false;
		shownCN = false;

		checkForUpdate = true;
		skipSplash = false;
		noTags = false;

		gameEventsMode = 0;
		mapEmail = String.Empty;

		storyPanel = 0;
		inceptionPanel = 0;
		simulacrumPanel = 0;
		exchangePanel = 0;
		exchangeGridView = false;

		sortLoadSave = 0;
		sortShipEditor = 0;
		sortEditor = 0;
		sortFinalized = 0;

		missionMakerData = String.Empty;

		// A scale of 1.0 is written as UIScaleI 10 and reads back as exactly 1.0.
		uiscale = 1.0f;
		uilean = -45.0f;
		dragDropButtons = false;
		creepified = true;
		healthColoring = false;
		filterScores = true;
		instantDialogs = false;
		shipInfoOnMouseOver = false;

		mh_textFilter = String.Empty;
		mh_startNum = String.Empty;
		mh_minWidth = String.Empty;
		mh_maxWidth = String.Empty;
		mh_minHeight = String.Empty;
		mh_maxHeight = String.Empty;
		mh_minRating = String.Empty;
		mh_minNumRatings = String.Empty;
		mh_mapTypeSim = true;
		mh_mapTypeCustom = true;

		ms_textFilter = String.Empty;
		ms_startNum = String.Empty;
		ms_minRating = String.Empty;
		ms_minNumRatings = String.Empty;

		// These three values match the Read fallbacks for background and grid color, giving the
		// color settings a value even when the file is never parsed.
		cnPaintColor = Color.white;
		cnBackgroundColor = new Color(0.75f, 0.8f, 0.7f);
		cnGridColor = Color.black;

		// Matches both the field initializer and the Read fallback.
		hqAlarmInterval = 90;
	}
}
