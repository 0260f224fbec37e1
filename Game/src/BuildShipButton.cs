/*
 * A UI button that stands for one ship design in the build panel. When pressed, it either starts a
 * build, centres on and selects the ship it already built, or hands its design to whichever
 * loadout editor is open. Each frame, Update polls the linked CommandModule for build progress,
 * hull progress, alert colour and energy, and toggles child objects only when their active state
 * differs. Design fields live in the inherited BuildShipData, and setting shipType reloads preset
 * values and redraws the icon. ReadData and WriteData move the button's state to and from an NBT
 * compound under short keys.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class BuildShipButton : BuildShipContainer, IPointerClickHandler, IPointerDownHandler, IPointerEnterHandler, IPointerExitHandler {
	public Image image;
	public Text text;
	public Text cmtext;
	public Text hulltext;
	public Slider energySlider;
	public Button deleteButton;
	public Text specialIndicator;
	[System.NonSerialized]
	public Character character;
	public Image hilightImage;
	private CommandModule _commandModule;
	/// <summary>
	/// These hold the last percentage written to cmtext and hulltext, so each Text is reassigned
	/// only when the value changes; starting at -1 makes the first non-negative reading get
	/// written.
	/// </summary>
	private int lastCM=-1;
	private int lastHull=-1;
	public string manualShipType;
	/// <summary>
	/// Counts frames down from HILIGHT_VISIBLE_TIME to 0 while the highlight fades out; ShowHilight
	/// resets it.
	/// </summary>
	private int hilightVisibleCounter;
	private int HILIGHT_VISIBLE_TIME = 10;
	private bool mouseOver;
	
	public CommandModule commandModule {
		get {return _commandModule;}
		set {_commandModule=value;}
	}
	
	/// <summary>
	/// The getter reads the label rather than the base data, so the setter writes both to keep them
	/// equal.
	/// </summary>
	public override string shipName {
		get {return text.text;}
		set {
			base.shipName=value;
			text.text=value;
		}
		
	}
	
	/// <summary>
	/// The base setter may swap in a preset hull plan, so the icon is rebuilt after it runs.
	/// </summary>
	public override string shipType {
		get {return base.shipType;}
		set {
			base.shipType=value;
			RefreshIcon();
		}
		
	}
	
	void Awake() {
		
	}
	
	void Start() {
		// A type set in the inspector replaces whatever type the data holds; null or empty leaves
		// the current type.
		if (manualShipType!=null && manualShipType!=string.Empty) {
			shipType = manualShipType;
		}
		// Runs after the type is settled, because whether a character is drawn depends on
		// shipType.
		AssignCharacter();
	}
	
	void Update() {
		if (specialIndicator!=null) {
			if (GameSpace.instance.failOnHQLoss) {
				if (!specialIndicator.gameObject.activeSelf) {
					specialIndicator.gameObject.SetActive(true);
				}
			} else {
				if (specialIndicator.gameObject.activeSelf) {
					specialIndicator.gameObject.SetActive(false);
				}
			}
		}
		
		if (cmtext!=null) {
			if (commandModule!=null) {
				if (!cmtext.gameObject.activeSelf) {
					cmtext.gameObject.SetActive(true);
				}
				if (commandModule.isBuilding) {
					if (!cmtext.gameObject.activeSelf) {
						cmtext.gameObject.SetActive(true);
					}
					int percent = (int)(commandModule.builtAmt/commandModule.BUILD_COST*100);
					if (lastCM!=percent) {
						cmtext.text = percent.ToString()+"%";
						lastCM = percent;
					}
				} else {
					if (cmtext.gameObject.activeSelf) {
						cmtext.gameObject.SetActive(false);
					}
				}
			} else {
				if (cmtext.gameObject.activeSelf) {
					cmtext.gameObject.SetActive(false);
				}
			}
		}
		
		if (hulltext!=null) {
			if (commandModule!=null) {
				if (!hulltext.gameObject.activeSelf) {
					hulltext.gameObject.SetActive(true);
				}
				// Hull progress is shown only once the command module has finished building and
				// hull cells still remain.
				if (!commandModule.isBuilding && commandModule.hullToBuildCount>0) {
					if (!hulltext.gameObject.activeSelf) {
						hulltext.gameObject.SetActive(true);
					}
					// Example: with 40 scanned cells, 10 still to build and a total of 50,
					// builtCount is 30, and the float cast gives 30/50*100 = 60% instead of
					// integer division to 0.
					int builtCount = commandModule.scannedHullCount - commandModule.hullToBuildCount;
					int totalCount = commandModule.totalHullSize;
					int percent = (int)((float)builtCount/totalCount*100);
					// This branch runs only while hullToBuildCount > 0, so the cap keeps the label
					// from reading 100% while cells are still unbuilt.
					if (percent==100) {
						percent=99;
					}
					if (lastHull!=percent) {
						hulltext.text = percent.ToString()+"%";
						lastHull=percent;
					}
				} else {
					if (hulltext.gameObject.activeSelf) {
						hulltext.gameObject.SetActive(false);
					}
				}
			} else {
				if (hulltext.gameObject.activeSelf) {
					hulltext.gameObject.SetActive(false);
				}
			}
		}
		
		if (commandModule!=null) {
			Color imageColor = Color.green;
			if (commandModule.alertStatus == CommandModule.ALERT_STATUS.GREEN) {
				imageColor = Color.green;
			} else if (commandModule.alertStatus == CommandModule.ALERT_STATUS.YELLOW) {
				imageColor = Color.yellow;
			} else if (commandModule.alertStatus == CommandModule.ALERT_STATUS.ORANGE) {
				imageColor = new Color(1f,0.5f,0);
			} else if (commandModule.alertStatus == CommandModule.ALERT_STATUS.RED) {
				imageColor = Color.red;
			}
			image.color = imageColor;
			if (!energySlider.gameObject.activeSelf) {
				energySlider.gameObject.SetActive(true);
			}
			// The slider shows stored energy as a fraction of the pack receiver's MAX_ENERGY.
			energySlider.value = commandModule.energyStore / commandModule.packReceiverModule.MAX_ENERGY;
		} else {
			image.color = Color.white;
			if (energySlider.gameObject.activeSelf) {
				energySlider.gameObject.SetActive(false);
			}
		}
		
		// The delete button appears in edit mode or while the opening panel is open, but never for
		// the Ship8 button.
		if ((GameSpace.editMode || GameSpace.instance.openingPanel.gameObject.activeSelf) && shipType!="Ship8") {
			if (!deleteButton.gameObject.activeSelf) {
				deleteButton.gameObject.SetActive(true);
			}
		} else {
			if (deleteButton.gameObject.activeSelf) {
				deleteButton.gameObject.SetActive(false);
			}
		}
		
		// Reduces to mouseOver || (shipInfoOnMouseOver && counter >= 10). The counter is
		// decremented further down, so one ShowHilight call keeps this button in the info panel
		// for a single Update unless the pointer is over it.
		if ((GameSettings.shipInfoOnMouseOver && hilightVisibleCounter>=HILIGHT_VISIBLE_TIME && !mouseOver) || mouseOver) { //MOUSE OVER
			if (GameSpace.instance.gameControls.shipInfoPanel.buildShipButton!=this) {
				GameSpace.instance.gameControls.shipInfoPanel.buildShipButton = this;
			}
		} else {
			if (GameSpace.instance.gameControls.shipInfoPanel.buildShipButton==this) {
				GameSpace.instance.gameControls.shipInfoPanel.buildShipButton = null;
			}
		}
		
		// Fades linearly: the first decrement gives alpha 9/10 = 0.9, and at 0 the image is
		// hidden.
		if (hilightVisibleCounter>0) {
			hilightVisibleCounter--;
			float alpha = (float)hilightVisibleCounter/HILIGHT_VISIBLE_TIME;
			hilightImage.color = new Color(hilightImage.color.r,hilightImage.color.g,hilightImage.color.b,alpha);
			if (hilightVisibleCounter==0) {
				hilightImage.gameObject.SetActive(false);
			}
		}
	}
	
	/// <summary>
	/// Restarts the fade. Alpha is forced to 1 only when the image was hidden; a visible image is
	/// updated by the next Update from the reset counter.
	/// </summary>
	public void ShowHilight() {
		hilightVisibleCounter=HILIGHT_VISIBLE_TIME;
		if (!hilightImage.gameObject.activeSelf) {
			hilightImage.gameObject.SetActive(true);
			hilightImage.color = new Color(hilightImage.color.r,hilightImage.color.g,hilightImage.color.b,1f);
		}
	}
	
	/// <summary>
	/// Before deleting, finds the container being edited by the open editor, where the in-game
	/// loadout panel overrides the opening panel if both are open. If that container is this
	/// button, the editor is pointed at a fresh Ship99 design after the delete.
	/// </summary>
	public void OnDeleteClicked() {
		BuildShipContainer editedContainer = null;
		if (GameSpace.instance.openingPanel.gameObject.activeSelf) {
			editedContainer = GameSpace.instance.openingPanel.elop.buildShipContainer;
		}
		if (GameSpace.instance.gameControls.editLoadoutPanel.activeSelf) {
			editedContainer = GameSpace.instance.gameControls.editLoadoutPanel.GetComponent<EditLoadoutPanel>().buildShipContainer;
		}
		bool resetEditor = false;
		if (editedContainer==this) {
			resetEditor = true;
		}
		GameSpace.instance.gameControls.Cancel(false);
		GameSpace.instance.buildPanel.DeleteBuildButton(gameObject);
		if (resetEditor) {
			if (GameSpace.instance.openingPanel.gameObject.activeSelf) {
				GameSpace.instance.openingPanel.elop.shipType = "Ship99";
				GameSpace.instance.openingPanel.elop.AssignSelfBSC();
			}
			if (GameSpace.instance.gameControls.editLoadoutPanel.activeSelf) {
				GameSpace.instance.gameControls.editLoadoutPanel.GetComponent<EditLoadoutPanel>().shipType = "Ship99";
				GameSpace.instance.gameControls.editLoadoutPanel.GetComponent<EditLoadoutPanel>().AssignSelfBSC();
			}
		}
		
	}
	
	/// <summary>
	/// Returns true if any headquarters ship uses the Ship8 plan; a zero built count skips the
	/// scan.
	/// </summary>
	bool IsShip8Built() {
		if (GameSpace.instance.headquartersShipBuiltCount==0) {
			return false;
		}
		foreach (CommandModule headquarters in GameSpace.instance.headquartersShips) {
			if (headquarters.shipPlan is Ship8) {
				return true;
			}
		}
		return false;
	}

	public void OnPointerEnter(PointerEventData data) {
		mouseOver=true;
	}

	public void OnPointerExit(PointerEventData data) {
		mouseOver=false;
	}

	public void OnPointerClick(PointerEventData data) {
	
	}
	
	/// <summary>
	/// In an editor, pressing assigns this design to it, except for Ship8. Otherwise it starts a
	/// build when no ship exists yet, or jumps to and selects the existing ship.
	/// </summary>
	public void OnPointerDown(PointerEventData data) {
		if (GameSpace.instance.openingPanel.gameObject.activeSelf) {
			if (shipType!="Ship8") {
				GameSpace.instance.openingPanel.elop.buildShipContainer = this;
			}
		} else if (GameSpace.instance.gameControls.editLoadoutPanel.activeSelf) {
			if (shipType!="Ship8") {
				EditLoadoutPanel elop = GameSpace.instance.gameControls.editLoadoutPanel.GetComponent<EditLoadoutPanel>();
				elop.buildShipContainer = this;
			}
		} else {
			// Once a Ship8 headquarters exists, presses are ignored unless the mission is complete
			// with victory or edit mode is on.
			if (shipType=="Ship8" && IsShip8Built() && !(GameSpace.instance.missionStats.complete && GameSpace.instance.missionStats.completeVictory) && !GameSpace.editMode)
				return;
		
			if (commandModule==null) {
				GameSpace.instance.gameControls.BuildShip(this);
			} else {
				GameSpace.instance.inputManager.MoveMap(commandModule.transform.position);
				// Any pending control action is cancelled before the existing ship is selected.
				GameSpace.instance.gameControls.Cancel(false);
				commandModule.selected = true;
			}
		}
	}
	
	public void RefreshIcon() {
		image.sprite = CreateIcon(hullPlan);
	}
	
	public Sprite CreateIcon(int[,] hullPlan) {
		return BuildShipData.CreateIcon(hullPlan);
	}
	
	/// <summary>
	/// No type and Ship8 get no character; every other type draws one from the pool.
	/// </summary>
	void AssignCharacter() {
		if (shipType==null || shipType=="Ship8") {
			character = null;
		} else {
			character = GameSpace.instance.characters.GetCharacter();
		}
	}
	
	/// <summary>
	/// Builds a new BuildShipData. The hull array is copied element by element and the module list
	/// is new, but the texture byte arrays are shared by reference. shipName comes from the label
	/// through the override.
	/// </summary>
	public override BuildShipData GetBuildShipData() {
		BuildShipData data = new BuildShipData();
		data.shipType = shipType;
		data.hullPlan = new int[hullPlan.GetLength(0),hullPlan.GetLength(1)];
		System.Array.Copy(hullPlan,data.hullPlan,hullPlan.Length);
		data.modulePlans = new System.Collections.Generic.List<ShipPlan.ModulePlan>();
		foreach (ShipPlan.ModulePlan mp in modulePlans) {
			data.modulePlans.Add(mp);
		}
		data.commandModuleLoc = new IntPair(commandModuleLoc.x,commandModuleLoc.y);
		data.shipName = shipName;
		data.shipAuthor = shipAuthor;
		data.shipDesc = shipDesc;
		data.citgKeyHash = citgKeyHash;
		data.customTexture = customTexture;
		data.customBumpMapTexture = customBumpMapTexture;
		return data;
	}
	
	
	/// <summary>
	/// Expects a TagCompound containing "s". Setting shipType first loads any preset, and the
	/// optional keys that follow override its values.
	/// </summary>
	public virtual void ReadData(NBT.Tags.Tag tag) {
		shipType = (string)tag["s"];
		if (((NBT.Tags.TagCompound)tag).Contains("u"))
        {
            // The stored UID is resolved to a live module, which is linked back to this button.
            commandModule = (CommandModule) GameSpace.instance.GetModuleByUID((int)tag["u"]);
			commandModule.buildShipButton = this;
		}
		if (((NBT.Tags.TagCompound)tag).Contains("hw")) {
			int hw = (int)tag["hw"];
			int hh = (int)tag["hh"];
			int[] hp = (int[])tag["hp"];
			hullPlan = new int[hw,hh];
			// The flat array is laid out with x fastest, as WriteData writes it: with hw 4, index
			// 6 maps to (2,1).
			for (int i=0; i<hp.Length; i++) {
				hullPlan[i%hw,i/hw] = hp[i];
			}
		}
		// Redrawn here because the hull may have just been replaced.
		RefreshIcon();
		if (((NBT.Tags.TagCompound)tag).Contains("cmx")) {
			int cmx = (int)tag["cmx"];
			int cmy = (int)tag["cmy"];
			commandModuleLoc = new IntPair(cmx,cmy);
		}
		
		if (((NBT.Tags.TagCompound)tag).Contains("mps")) {
			Vector3[] mpsV3 = (Vector3[])tag["mps"];
			modulePlans = new System.Collections.Generic.List<ShipPlan.ModulePlan>();
			// Each Vector3 packs module type, locX and locY as floats that are cast back to int.
			foreach (Vector3 v in mpsV3) {
				ShipPlan.ModulePlan modulePlan = new ShipPlan.ModulePlan((ShipPlan.ModuleType)((int)v.x),(int)v.y,(int)v.z);
				modulePlans.Add(modulePlan);
			}
		}
		if (((NBT.Tags.TagCompound)tag).Contains("sn")) {
			shipName = (string)tag["sn"];
		}
		if (((NBT.Tags.TagCompound)tag).Contains("sauth")) {
			shipAuthor = (string)tag["sauth"];
		}
		if (((NBT.Tags.TagCompound)tag).Contains("sdesc")) {
			shipDesc = (string)tag["sdesc"];
		}
		if (((NBT.Tags.TagCompound)tag).Contains("citgK")) {
			citgKeyHash = (string)tag["citgK"];
		}
		if (((NBT.Tags.TagCompound)tag).Contains("ch")) {
			// Any drawn character goes back to the pool before the saved one replaces it.
			if (character!=null) {
				GameSpace.instance.characters.ReturnCharacter(character);
			}
			character = new Character();
			character.ReadData(tag["ch"]);
		}
		if (((NBT.Tags.TagCompound)tag).Contains("ct")) {
			customTexture = (byte[])tag["ct"];
		}
		if (((NBT.Tags.TagCompound)tag).Contains("cbmt")) {
			customBumpMapTexture = (byte[])tag["cbmt"];
		}
	}
	
	public virtual NBT.Tags.TagCompound WriteData() {
		NBT.Tags.TagCompound tag = new NBT.Tags.TagCompound();
		// Assigning through the property also runs the base setter, which loads the Ship8 preset
		// name, modules and hull before they are written below.
		if (shipType==null) {
			shipType = "Ship8";
		}
		Debug.Log("BuildShipButton.WriteData() s = "+shipType);
        tag.Add("s", new NBT.Tags.TagString(shipType));
        
        // A UID is written only for a living command module, so a dead ship reloads with no link.
        if (commandModule!=null && !commandModule.dead) {
			tag.Add("u",new NBT.Tags.TagInt(commandModule.UID));
        }
        Vector3[] mpsV3 = new Vector3[modulePlans.Count];
        int i=0;
        foreach (ShipPlan.ModulePlan mp in modulePlans) {
        	mpsV3[i] = new Vector3((int)mp.moduleType,mp.locX,mp.locY);
        	i++;
        }
        tag.Add("mps",new NBT.Tags.TagVector3Array(mpsV3));
        if (hullPlan!=null) {
			int hw = hullPlan.GetLength(0);
			int hh = hullPlan.GetLength(1);
			tag.Add("hw",new NBT.Tags.TagInt(hw));
			tag.Add("hh",new NBT.Tags.TagInt(hh));
			int[] hp = new int[hw*hh];
			for (int y=0; y<hh; y++) {
				for (int x=0; x<hw; x++) {
					hp[x+y*hw] = hullPlan[x,y];
				}
			}
			tag.Add("hp",new NBT.Tags.TagIntArray(hp));
		}
		tag.Add("cmx",new NBT.Tags.TagInt(commandModuleLoc.x));
		tag.Add("cmy",new NBT.Tags.TagInt(commandModuleLoc.y));
		tag.Add("sn",new NBT.Tags.TagString(shipName));
		// Null author, description and key hash are saved as empty strings.
		tag.Add("sauth",new NBT.Tags.TagString(shipAuthor==null?string.Empty : shipAuthor));
		tag.Add("sdesc",new NBT.Tags.TagString(shipDesc==null?string.Empty:shipDesc));
		tag.Add("citgK",new NBT.Tags.TagString(citgKeyHash==null?string.Empty:citgKeyHash));
		if (character!=null) {
			tag.Add("ch",character.WriteData());
		}
		if (customTexture!=null) {
			tag.Add("ct",new NBT.Tags.TagByteArray(customTexture));
		}
		if (customBumpMapTexture!=null) {
			tag.Add("cbmt",new NBT.Tags.TagByteArray(customBumpMapTexture));
		}
		
		return tag;
	}
	
}
