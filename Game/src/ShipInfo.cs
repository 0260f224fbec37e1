/*
 * Shows a floating info panel for the ship behind a BuildShipButton. The panel holds the name,
 * designer, description, CITG fields, a hull and module picture, the cost or build progress, and a
 * count of modules per type. Assigning buildShipButton shows the panel and runs Refresh(true),
 * which fills the design data once through SetBSDData. After that, LateUpdate places the panel
 * beside the build panel and calls Refresh(false) every frame to follow the live command module.
 * RefreshBSD fills the same controls from a BuildShipData alone, and a count label is rewritten
 * only when its encoded value changes.
 */
using UnityEngine;
using UnityEngine.UI;

public class ShipInfo : MonoBehaviour {

	public Text nameText;
	public Text infoLabelText;
	public Text infoText;
	public Text info2LabelText;
	public Text info2Text;
	public Text designerText;
	public Text citgText;
	public Text citgCeoText;
	public RawImage citgImage;

	public Text descText;
	public GameObject descPanel;
	public GameObject instructText;

	public Text citgCeoLabel;
	public Text designerLabel;

	public Text engineCount;
	public Text latheCount;
	public Text laserCount;
	public Text cannonCount;
	public Text missileCount;
	public Text particleBeamCount;
	public Text dischargerCount;
	public Text energyTankCount;
	public Text portCount;
	public Text guppyCount;
	public Text shieldCount;
	public Text reactorCount;
	public Text fighterBaseCount;
	public Text grabberCount;
	public Text mk7Count;

	public ShipInfoHullDisplay hullDisplay;
	public ShipInfoModuleDisplay moduleDisplay;

	/// <summary>
	/// Per-ModuleType counts taken from the design; cleared and recounted on every Refresh.
	/// </summary>
	int[] moduleNums;
	/// <summary>
	/// Per-ModuleType counts of finished modules on the live command module.
	/// </summary>
	int[] builtModuleNums;

	/// <summary>
	/// The last encoded value written to each count label; it starts at -1 so the first Refresh
	/// writes every label.
	/// </summary>
	int[] lastModuleNums;

	BuildShipButton _buildShipButton;
	
	/// <summary>
	/// Setting a button shows the panel and fills it from scratch; setting null hides the panel.
	/// </summary>
	public BuildShipButton buildShipButton {
		get {
			return _buildShipButton;
		}
		set {
			_buildShipButton = value;
			if( _buildShipButton != null ) {
				gameObject.SetActive( true );
				Refresh( true );
			} else {
				gameObject.SetActive( false );
			}
		}
	}

	/// <summary>
	/// Shows "-" for a type the design lacks, "built/total" once the command module exists and is
	/// finished, and only the total otherwise. It reads buildShipButton, so it must only run while
	/// a button is set.
	/// </summary>
	void SetCount( Text text, int built, int total ) {
		if( total == 0 ) {
			text.text = "-";
		} else {
			if( buildShipButton.commandModule != null && !buildShipButton.commandModule.isBuilding ) {
				text.text = built + "/" + total;
			} else {
				text.text = total.ToString();
			}
		}
	}

	/// <summary>
	/// Fills the panel from build data alone, for a design with no button or command module. The
	/// cost line shows the build cost and half of it as seconds, so 40 becomes "40 (20 sec)".
	/// </summary>
	public void RefreshBSD( BuildShipData bsd ) {
		SetBSDData( bsd );

		infoLabelText.text = "CM Cost:";
		info2LabelText.text = "Hull Size:";
		
		int totalBuildCost = ShipPlan.GetCommandModuleBuildCostFromPlan( bsd.hullPlan );
		infoText.text = ( totalBuildCost ).ToString() + " (" + ( totalBuildCost / 2 ).ToString() + " sec)";

		int hullSize;
		float cost;
		ShipPlan.GetHullSizeAndCostFromPlan( out hullSize, out cost, bsd.hullPlan );
		info2Text.text = hullSize.ToString();
	}

	/// <summary>
	/// Sets everything that depends only on the design: the name, both pictures, the designer, the
	/// description and the CITG fields.
	/// </summary>
	void SetBSDData( BuildShipData bsd ) {
		nameText.text = bsd.shipName;

		int width = bsd.hullPlan.GetLength(0);
		int height = bsd.hullPlan.GetLength(1);
		float scale = 1f;

		hullDisplay.CreateQuads(
			width, 
			height, 
			bsd.commandModuleLoc.x, 
			bsd.commandModuleLoc.y,
			bsd.hullPlan,
			scale );

		moduleDisplay.CreateQuads( bsd, scale );

		// The designer text and its label are hidden together when there is no author.
		if( bsd.shipAuthor == null || bsd.shipAuthor == string.Empty ) {
			designerText.gameObject.SetActive( false );
			designerLabel.gameObject.SetActive( false );
		} else {
			designerText.gameObject.SetActive( true );
			designerLabel.gameObject.SetActive( true );
			designerText.text = bsd.shipAuthor;
		}

		if( bsd.shipDesc != null ) {
			descText.text = bsd.shipDesc;
		} else {
			descText.text = string.Empty;
		}

		// The instruction text appears only when there is a description for Shift to show.
		if( descText.text != null && descText.text != string.Empty ) {
			instructText.SetActive( true );
		} else {
			instructText.SetActive( false );
		}

		// Without a key hash, or without a CITGRetriever on this object, the CITG controls are
		// cleared; otherwise the lookup is handed to the retriever.
		if( bsd.citgKeyHash == null || bsd.citgKeyHash == string.Empty ) {
			SetCITGControls( string.Empty, string.Empty, string.Empty );
		} else {
			CITGRetriever citgRetriever = GetComponent<CITGRetriever>();
			if( citgRetriever != null ) {
				citgRetriever.QueryCN( bsd.citgKeyHash );
			} else {
				SetCITGControls( string.Empty, string.Empty, string.Empty );
			}
		}
	}

	/// <summary>
	/// Rebuilds the cost or progress lines and the module counts; when first is true it also
	/// reloads the design data through SetBSDData. While no button is set, it does nothing past
	/// clearing the counters.
	/// </summary>
	public void Refresh( bool first ) {

		// Initialize module arrays at correct length
		if( lastModuleNums == null ) {
			// Sized by the number of ModuleType names, so any type ordinal can index these arrays.
			lastModuleNums = new int[ System.Enum.GetNames( typeof(ShipPlan.ModuleType) ).Length ];
			moduleNums = new int[ lastModuleNums.Length ];
			builtModuleNums = new int[ lastModuleNums.Length ];

			for( int i = 0; i < lastModuleNums.Length; i++ ) {
				lastModuleNums[i] = -1;
			}
		}

		// Clear counters
		for( int i = 0; i < moduleNums.Length; i++ ) {
			moduleNums[i] = 0;
			builtModuleNums[i] = 0;
		}

		// Load data from BuildShipButton
		if( buildShipButton != null ) {

			if( first ) {
				// Refresh based on just the BSD (this is a BuildShipButton that has not yet built a command module)
				BuildShipData bsd = buildShipButton.GetBuildShipData();
				SetBSDData( bsd );
			}

			// Refresh based on the status of the command module
			if( buildShipButton.commandModule != null ) {
				CommandModule cm = buildShipButton.commandModule;

				if( cm.isBuilding ) {
					infoLabelText.text = "CM Built:";
					info2LabelText.text = string.Empty;
					info2Text.text = string.Empty;

					// Progress while the command module is being built; the percent is left off
					// once builtAmt reaches BUILD_COST.
					float percentBuilt = cm.builtAmt / cm.BUILD_COST;
					int percentInt = (int)( percentBuilt * 100f );
					if( cm.builtAmt < cm.BUILD_COST ) {
						infoText.text = cm.builtAmt + "/" + cm.BUILD_COST + " (" + percentInt + "%)";
					} else {
						infoText.text = cm.builtAmt + "/" + cm.BUILD_COST;
					}
				} else {
					infoLabelText.text = "Energy:";
					info2LabelText.text = "Hull Size:";

					// Info text
					infoText.text = Mathf.RoundToInt( cm.energyStore ).ToString();

					// Info2 text
					int hullBuilt = cm.scannedHullCount - cm.hullToBuildCount;
					int hullMax = cm.totalHullSize;
					// Hull built is scanned sections minus those still to build, so 18 of 20 gives
					// 90%. A truncated 100 is pulled down to 99, so a full percentage never
					// appears next to an unfinished count.
					float percentBuiltHull = (float)hullBuilt/hullMax;
					int percentIntHull = (int)( percentBuiltHull * 100f );
					if( percentIntHull == 100 ) { percentIntHull = 99; }
					if( hullBuilt < hullMax ) {
						info2Text.text = hullBuilt + "/" + hullMax + " (" + percentIntHull + "%)";
					} else {
						info2Text.text = hullBuilt + "/" + hullMax;
					}
				}

				// Recolors the hull and module quads from the live ship on every refresh; the
				// quads themselves were made by SetBSDData.
				hullDisplay.UpdateColors( buildShipButton.commandModule.shipPlan.GetHullSections() );
				moduleDisplay.UpdateColors( buildShipButton.commandModule );
			} else {
				if( first ) {
					infoLabelText.text = "CM Cost:";
					info2LabelText.text = "Hull Size:";
					// A manual ship type of "Ship8" shows "Prebuilt" in place of a cost.
					if(buildShipButton.manualShipType != null && buildShipButton.manualShipType == "Ship8"){
						infoText.text = "Prebuilt";
					}
					else{
						int totalBuildCost = ShipPlan.GetCommandModuleBuildCostFromPlan( buildShipButton.hullPlan );
						infoText.text = ( totalBuildCost ).ToString() + " (" + ( totalBuildCost / 2 ).ToString() + " sec)";
					}

					int hullSize;
					float cost;
					ShipPlan.GetHullSizeAndCostFromPlan( out hullSize, out cost, buildShipButton.hullPlan );
					info2Text.text = hullSize.ToString();
				}
			}

			// Count the design's modules per type, and the finished ones on the live ship.
			CommandModule liveCM = buildShipButton.commandModule;
			foreach( ShipPlan.ModulePlan mp in buildShipButton.modulePlans ) {
				moduleNums[(int)mp.moduleType]++;
			}
			if( liveCM != null ) {
				foreach( ShipPlan.ModulePlan mp in liveCM.shipPlan.modules ) {
					// GetModule can return null; a module counts as built only when it is found
					// and no longer building.
					Module m = liveCM.shipPlan.GetModule( mp, null, true );
					if( m != null && !m.isBuilding ) {
						builtModuleNums[(int)mp.moduleType]++;
					}
				}
			}
			// Indexed by ModuleType; types without a count are null.
			Text[] countTexts = { null, cannonCount, laserCount, missileCount, particleBeamCount, engineCount, energyTankCount, guppyCount, portCount, latheCount, fighterBaseCount, null, shieldCount, null, reactorCount, null, grabberCount, mk7Count, dischargerCount };
			for( int i = 0; i < countTexts.Length; i++ ) {
				// One number holds what SetCount shows: the total, and the built count once the CM is finished.
				int shown = moduleNums[i] * 1000 + ( liveCM != null && !liveCM.isBuilding ? builtModuleNums[i] + 1 : 0 );
				// Example with 3 lasers, 2 of them finished: the value is 3000 while the CM builds
				// and 3003 once it is finished. The +1 keeps a finished ship with 0 built (3001)
				// apart from a building one (3000), so the label switches from "3" to "0/3".
				if( countTexts[i] != null && shown != lastModuleNums[i] ) {
					lastModuleNums[i] = shown;
					SetCount( countTexts[i], builtModuleNums[i], moduleNums[i] );
				}
			}
		}
	}

	/// <summary>
	/// Shows each CITG control only for a non-empty value and writes null text as empty. It also
	/// replaces the image with one decoded from a base64 string.
	/// </summary>
	public void SetCITGControls( string citgTextS, string citgCEOS, string citgImageS ) {
		citgText.gameObject.SetActive( 	citgTextS != null && citgTextS != string.Empty );
		citgCeoText.gameObject.SetActive( 	citgCEOS != null && citgCEOS != string.Empty );
		citgImage.gameObject.SetActive( 	citgImageS != null && citgImageS != string.Empty );

		if( citgTextS != null ) {
			citgText.text = citgTextS;
		} else {
			citgText.text = string.Empty;
		}

		if( citgCEOS != null ) {
			citgCeoText.text = citgCEOS;
		} else {
			citgCeoText.text = string.Empty;
		}

		// The previous image is this method's own texture; it is freed before it is replaced.
		if( citgImage.texture != null ) {
			Destroy( citgImage.texture );
		}
		if( citgImageS != null ) {
			// LoadImage resizes the 2x2 placeholder to the decoded image, and point filtering
			// keeps its pixels sharp when scaled.
			Texture2D texture = new Texture2D(2,2);
			texture.LoadImage( System.Convert.FromBase64String( citgImageS ) );
			texture.filterMode = FilterMode.Point;
			citgImage.texture = texture;
		} else {
			citgImage.texture = null;
		}

		// The CEO label follows the CEO text, so this must run after that text's visibility is
		// set.
		citgCeoLabel.gameObject.SetActive( citgCeoText.gameObject.activeSelf );
	}

	/// <summary>
	/// Each frame this pins the panel next to the build panel, refreshes the live data, and shows
	/// the long description while Shift is held.
	/// </summary>
	void LateUpdate() {

		// Get the left edge of the buildPanel in canvas coordinates
		Vector3[] buildpanelCorners = new Vector3[4];
		RectTransform canvasRectT = GameSpace.instance.flatCanvas.transform as RectTransform;
		RectTransform buildPanelT = GameSpace.instance.buildPanel.transform as RectTransform;
		// GetWorldCorners fills bottom-left, top-left, top-right, bottom-right, so index 3 used
		// below is the bottom-right corner.
		buildPanelT.GetWorldCorners( buildpanelCorners );

		if( buildpanelCorners[0].z != 1 ) {
			// The buildpanel corners are not valid.
			return;
		}

		// Get the screen point
		Vector2 buildpanelScreenCorner = RectTransformUtility.WorldToScreenPoint( GameSpace.instance.uiPerspectiveCamera, buildpanelCorners[3] );

		// Turn the screen point into a local point
		Vector2 localPoint;
		// The corner goes to screen space through the UI perspective camera, then into the flat
		// canvas's local space through that canvas's own camera.
		RectTransformUtility.ScreenPointToLocalPointInRectangle( canvasRectT, buildpanelScreenCorner, GameSpace.instance.flatCanvasCamera, out localPoint );
		
		// Set the position of this element
		RectTransform myRectT = transform as RectTransform;
		// Adds half the canvas size to the local point, then fixed offsets of 2 and 120; the int
		// casts keep the panel on whole units.
		myRectT.anchoredPosition = new Vector2( 
			(int)(canvasRectT.GetWidth()/2f + localPoint.x + 2),
			(int)(canvasRectT.GetHeight()/2f + localPoint.y + 120) 
		);

		// Runs every frame, but count labels change only when their values do.
		Refresh( false );

		// Manage the long description
		if( Input.GetKey( KeyCode.LeftShift ) || Input.GetKey( KeyCode.RightShift ) ) {
			// SetActive is called only when the panel's state actually changes.
			if( descText.text != null && descText.text != string.Empty ) {
				if( !descPanel.activeSelf ) {
					descPanel.SetActive( true );
				}
			} else {
				if( descPanel.activeSelf ) {
					descPanel.SetActive( false );
				}
			}
		} else {
			if( descPanel.activeSelf ) {
				descPanel.SetActive( false );
			}
		}
	}
}
