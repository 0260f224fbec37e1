/*
 * A MonoBehaviour base that keeps one ship design in a single BuildShipData, with properties that
 * read and write straight through to it. Replacing that object through AssignBuildShipData changes
 * what every property returns. The shipType setter also loads the preset name, default modules,
 * hull plan and command module location for Ship0–Ship10 and Ship99, while any other value only
 * stores the string. Saving, loading and copying are delegated to BuildShipData.
 */
using UnityEngine;
using System.Collections.Generic;

public class BuildShipContainer : MonoBehaviour {
	
	private BuildShipData buildShipData = new BuildShipData();
	
	/// <summary>
	/// Returns the held instance itself, so a caller's changes show up in this container;
	/// subclasses may override this to return a copy.
	/// </summary>
	public virtual BuildShipData GetBuildShipData() {
		return buildShipData;
	}
	
	/// <summary>
	/// The container and the caller then share the same object.
	/// </summary>
	public void AssignBuildShipData(BuildShipData bsd) {
		buildShipData = bsd;
	}
	
	public List<ShipPlan.ModulePlan> modulePlans {
		get {return buildShipData.modulePlans;}
		set {buildShipData.modulePlans=value;}
	}
	
	public IntPair commandModuleLoc {
		get {return buildShipData.commandModuleLoc;}
		set {buildShipData.commandModuleLoc=value;}
	}
	public int[,] hullPlan {
		get {return buildShipData.hullPlan;}
		set {buildShipData.hullPlan = value;}
	}
	
	public virtual string shipName {
		get {return buildShipData.shipName;}
		set {buildShipData.shipName=value;}
	}
	public virtual string shipAuthor {
		get {return buildShipData.shipAuthor;}
		set {buildShipData.shipAuthor=value;}
	}
	public virtual string shipDesc {
		get {return buildShipData.shipDesc;}
		set {buildShipData.shipDesc=value;}
	}
	public virtual string citgKeyHash {
		get {return buildShipData.citgKeyHash;}
		set {buildShipData.citgKeyHash=value;}
	}
	/// <summary>
	/// Presets are applied through the virtual properties, so overrides such as a subclass's
	/// shipName setter also run.
	/// </summary>
	public virtual string shipType {
		get {return buildShipData.shipType;}
		set {
			buildShipData.shipType=value;
			// The command module location is stored one less than the preset's commandCenterX and
			// commandCenterY; for example, 3 and 4 become (2,3).
			if (buildShipData.shipType=="Ship0") {
				shipName = Ship0.shipName;
				modulePlans = Ship0.GetDefaultModules();
				hullPlan = Ship0.shipPlan;
				commandModuleLoc = new IntPair(Ship0.commandCenterX-1,Ship0.commandCenterY-1);
			} else if (buildShipData.shipType=="Ship1") {
				shipName = Ship1.shipName;
				modulePlans = Ship1.GetDefaultModules();
				hullPlan = Ship1.shipPlan;
				commandModuleLoc = new IntPair(Ship1.commandCenterX-1,Ship1.commandCenterY-1);
			} else if (buildShipData.shipType=="Ship2") {
				shipName = Ship2.shipName;
				modulePlans = Ship2.GetDefaultModules();
				hullPlan = Ship2.shipPlan;
				commandModuleLoc = new IntPair(Ship2.commandCenterX-1,Ship2.commandCenterY-1);
			} else if (buildShipData.shipType=="Ship3") {
				shipName = Ship3.shipName;
				modulePlans = Ship3.GetDefaultModules();
				hullPlan = Ship3.shipPlan;
				commandModuleLoc = new IntPair(Ship3.commandCenterX-1,Ship3.commandCenterY-1);
			} else if (buildShipData.shipType=="Ship4") {
				shipName = Ship4.shipName;
				modulePlans = Ship4.GetDefaultModules();
				hullPlan = Ship4.shipPlan;
				commandModuleLoc = new IntPair(Ship4.commandCenterX-1,Ship4.commandCenterY-1);
			} else if (buildShipData.shipType=="Ship5") {
				shipName = Ship5.shipName;
				modulePlans = Ship5.GetDefaultModules();
				hullPlan = Ship5.shipPlan;
				commandModuleLoc = new IntPair(Ship5.commandCenterX-1,Ship5.commandCenterY-1);
			} else if (buildShipData.shipType=="Ship6") {
				shipName = Ship6.shipName;
				modulePlans = Ship6.GetDefaultModules();
				hullPlan = Ship6.shipPlan;
				commandModuleLoc = new IntPair(Ship6.commandCenterX-1,Ship6.commandCenterY-1);
			} else if (buildShipData.shipType=="Ship7") {
				shipName = Ship7.shipName;
				modulePlans = Ship7.GetDefaultModules();
				hullPlan = Ship7.shipPlan;
				commandModuleLoc = new IntPair(Ship7.commandCenterX-1,Ship7.commandCenterY-1);
			} else if (buildShipData.shipType=="Ship8") {
				shipName = Ship8.shipName;
				modulePlans = Ship8.GetDefaultModules();
				hullPlan = Ship8.shipPlan;
				commandModuleLoc = new IntPair(Ship8.commandCenterX-1,Ship8.commandCenterY-1);
			} else if (buildShipData.shipType=="Ship9") {
				shipName = Ship9.shipName;
				modulePlans = Ship9.GetDefaultModules();
				hullPlan = Ship9.shipPlan;
				commandModuleLoc = new IntPair(Ship9.commandCenterX-1,Ship9.commandCenterY-1);
			} else if (buildShipData.shipType=="Ship10") {
				shipName = Ship10.shipName;
				modulePlans = Ship10.GetDefaultModules();
				hullPlan = Ship10.shipPlan;
				commandModuleLoc = new IntPair(Ship10.commandCenterX-1,Ship10.commandCenterY-1);
			} else if (buildShipData.shipType=="Ship99") {
				shipName = Ship99.shipName;
				modulePlans = Ship99.GetDefaultModules();
				hullPlan = Ship99.shipPlan;
				commandModuleLoc = new IntPair(Ship99.commandCenterX-1,Ship99.commandCenterY-1);
			} 
		}
	}
	public byte[] customTexture {
		get {return buildShipData.customTexture;}
		set {buildShipData.customTexture = value;}
	}
	public byte[] customBumpMapTexture {
		get {return buildShipData.customBumpMapTexture;}
		set {buildShipData.customBumpMapTexture = value;}
	}
	
	/// <summary>
	/// Passes bsc's data to this container's data's GetCopy and returns bsc itself, so the caller
	/// supplies and receives the same object.
	/// </summary>
	public BuildShipContainer GetCopy(BuildShipContainer bsc) {
		buildShipData.GetCopy(bsc.buildShipData);
		return bsc;
	}
	
	public void SaveShip(string fullName) {
		buildShipData.SaveShip(fullName);
	}
	
	/// <summary>
	/// Both overloads return BuildShipData's own result.
	/// </summary>
	public bool LoadShip(string fullName) {
		return buildShipData.LoadShip(fullName);
	}
	
	public bool LoadShip(byte[] data) {
		return buildShipData.LoadShip(data);
	}
}
