/*
 * Holds one ship design and converts it to and from an NBT compound. The design covers its name,
 * author, description and key hash, its module placements, a hull grid indexed [x, y], the command
 * module position and optional texture bytes. SaveShip asks WriteData to fill a compound, then
 * prefixes it with a compound tag id and the name "root". LoadShip reads that header and passes
 * the compound to ReadData; the Base64 and file variants only wrap these byte-level calls.
 * CreateIcon renders the hull grid into a sprite whose longer side is 64 pixels, GetCopy copies
 * every field into fresh containers, and GetGUIDRestricted hashes only the layout fields.
 */
using System;
using System.IO;
using UnityEngine;

public class BuildShipData{
    public string shipName = string.Empty;
    public string shipAuthor = string.Empty;
    public string shipDesc = string.Empty;
    /// <summary>
    /// Stored under "ck"; ReadData resets it to empty when the key is absent.
    /// </summary>
    public string citgKeyHash = string.Empty;
    /// <summary>
    /// Null after the parameterless constructor; WriteData and GetGUIDRestricted read Count from it
    /// directly, so it must be set before saving or hashing.
    /// </summary>
    public System.Collections.Generic.List<ShipPlan.ModulePlan> modulePlans;
    public IntPair commandModuleLoc;
    /// <summary>
    /// Indexed [x, y], with the first dimension as the width; 0 is an empty cell, and 1–9 and 11–19
    /// select the shapes that DrawHullCell draws.
    /// </summary>
    public int[,] hullPlan;
    /// <summary>
    /// Stored under "s", the only key that ReadData reads without first checking that it exists.
    /// </summary>
    public string shipType;
    /// <summary>
    /// Raw bytes, written under "ct" only when not null.
    /// </summary>
    public byte[] customTexture;
    public byte[] customBumpMapTexture;

    /// <summary>
    /// LoadShip's bool result is dropped, so on bad data the object keeps the field initialisers,
    /// plus whatever ReadData assigned before it failed.
    /// </summary>
    public BuildShipData(byte[] data)
    {
        LoadShip(data);
    }
    /// <summary>
    /// Leaves modulePlans, hullPlan and shipType null; call DefaultData or LoadShip before saving,
    /// rendering or hashing.
    /// </summary>
    public BuildShipData(){}

    /// <summary>
    /// Resets the design to a 3×3 fully filled hull with no modules and the command module at (0,
    /// 0); customTexture and customBumpMapTexture are left unchanged.
    /// </summary>
    public void DefaultData()
    {
        this.shipName = "DEFAULT";
        this.shipType = "Ship99";
        shipAuthor = "Stock";
        shipDesc = string.Empty;
        citgKeyHash = string.Empty;
        modulePlans = new System.Collections.Generic.List<ShipPlan.ModulePlan>();
        hullPlan = new int[,] { { 1, 1, 1 }, { 1, 1, 1 }, { 1, 1, 1 } };
        commandModuleLoc = new IntPair(0, 0);
    }

    /// <summary>
    /// Each hull cell is painted as a 12×12 pixel block before the whole texture is scaled.
    /// </summary>
    static int iconCellSize = 12;
    public Sprite CreateIcon(){
        return CreateIcon(hullPlan);
    }
    /// <summary>
    /// The sprite rect covers the scaled size reported by CreateTexture, and its pivot is centred.
    /// </summary>
    public static Sprite CreateIcon(int[,] hullPlan){
        int width, height;
        Texture2D t = CreateTexture(hullPlan, out width, out height);
        return Sprite.Create(t,  new Rect(0, 0, width, height), new Vector2 (0.5f, 0.5f));
    }
    /// <summary>
    /// A 5×3 grid paints a 60×36 texture; since width &gt;= height, the target is 64 ×
    /// (int)(36/60*64) = 64×38. TextureScale.Bilinear is given that size, and the out parameters
    /// report it to the caller.
    /// </summary>
    public static Texture2D CreateTexture(int[,] hullPlan, out int textureWidth, out int textureHeight){
        int width = hullPlan.GetLength (0) * iconCellSize;
        int height = hullPlan.GetLength (1) * iconCellSize;
        Texture2D texture = new Texture2D (width, height);
        texture.filterMode = UnityEngine.FilterMode.Trilinear;
        texture.wrapMode = UnityEngine.TextureWrapMode.Clamp;
        for (int y = 0; y < hullPlan.GetLength (1); y++) {
            for (int x = 0; x < hullPlan.GetLength (0); x++) {
                int ht = hullPlan [x, y];
                DrawHullCell (texture, x * iconCellSize, y * iconCellSize, ht);
            }
        }
        // Pushes the SetPixel writes into the texture before it is scaled.
        texture.Apply ();

        //resize
        int newWidth, newHeight;
        // The longer side becomes 64 and the other keeps the aspect ratio; the int cast truncates,
        // so 38.4 becomes 38.
        if (width >= height) {
            newWidth = 64;
            newHeight = (int)((float)height / width * 64);
        } else {
            newWidth = (int)((float)width / height * 64);
            newHeight = 64;
        }
        TextureScale.Bilinear (texture, newWidth, newHeight);
        textureWidth = newWidth;
        textureHeight = newHeight;
        return texture;
    }
    /// <summary>
    /// Paints one cell at (px, py). Codes n and n+10 look the same, while 0 and unknown codes stay
    /// clear. Codes 2–5 keep the half of the cell on one side of a diagonal. Codes 6–9 keep the
    /// quarter triangle where two diagonal tests overlap, meeting at the centre; for code 6, row
    /// x=0 is always white and row x=5 only for y from 5 to 6.
    /// </summary>
    static void DrawHullCell(Texture2D texture, int px, int py, int ht){
        UnityEngine.Color c;
        int maxx = iconCellSize - 1;
        for (int x = 0; x < iconCellSize; x++) {
            for(int y=0; y < iconCellSize; y++){
                if (ht == 0) {
                    c = UnityEngine.Color.clear;
                } else if (ht == 1 || ht == 11) {
                    c = UnityEngine.Color.white;
                } else if (ht == 2 || ht == 12) {
                    if (x <= maxx - y)
                        c = UnityEngine.Color.white;
                    else
                        c = UnityEngine.Color.clear;
                } else if (ht == 3 || ht == 13) {
                    if (x <= y)
                        c = UnityEngine.Color.white;
                    else
                        c = UnityEngine.Color.clear;
                } else if (ht == 4 || ht == 14) {
                    if (x >= maxx - y)
                        c = UnityEngine.Color.white;
                    else
                        c = UnityEngine.Color.clear;
                } else if (ht == 5 || ht == 15) {
                    if (x >= y)
                        c = UnityEngine.Color.white;
                    else
                        c = UnityEngine.Color.clear;
                } else if (ht == 6 || ht == 16) {
                    if (x <= maxx - y && x <= y)
                        c = UnityEngine.Color.white;
                    else
                        c = UnityEngine.Color.clear;
                } else if (ht == 7 || ht == 17) {
                    if (x <= y && x >= maxx - y)
                        c = UnityEngine.Color.white;
                    else
                        c = UnityEngine.Color.clear;
                } else if (ht == 8 || ht == 18) {
                    if (x >= maxx - y && x >= y)
                        c = UnityEngine.Color.white;
                    else
                        c = UnityEngine.Color.clear;
                } else if (ht == 9 || ht == 19) {
                    if (x >= y && x <= maxx - y)
                        c = UnityEngine.Color.white;
                    else
                        c = UnityEngine.Color.clear;
                } else {
                    c = UnityEngine.Color.clear;
                }
                // The loop variable y becomes the texture column and x the texture row, so each
                // shape test is applied with the axes swapped inside the cell.
                texture.SetPixel (px + y, py + x, c);
            }
        }
    }
    /// <summary>
    /// Counts every non-zero cell, including unknown codes that DrawHullCell leaves clear; a null
    /// hull gives 0.
    /// </summary>
    public int GetFilterHullCount(){
        if (hullPlan == null)
            return 0;
        int numHull = 0;
        for (int y = 0; y < hullPlan.GetLength (1); y++) {
            for (int x = 0; x < hullPlan.GetLength (0); x++) {
                if (hullPlan[x,y] != 0)
                    numHull++;
            }
        }
        return numHull;
    }
    /// <summary>
    /// Linear scan that stops at the first plan of the requested type; a null list gives false.
    /// </summary>
    public bool HasFilterModuleType(ShipPlan.ModuleType mt){
        if (modulePlans == null)
            return false;
        foreach (ShipPlan.ModulePlan mp in modulePlans) {
            if (mp.moduleType == mt)
                return true;
        }
        return false;
    }
    
    public BuildShipData GetCopy()
    {
        BuildShipData newSD = new BuildShipData();
        GetCopy(newSD);
        return newSD;
    }
    /// <summary>
    /// Overwrites every field of bsd and returns it. Hull and texture arrays are copied into new
    /// arrays, so later edits to one object do not show in the other. The module list is new but
    /// holds the same elements. A null hull becomes a 0×0 array, while null textures stay null.
    /// </summary>
    public BuildShipData GetCopy(BuildShipData bsd){
        bsd.shipType = this.shipType;
        bsd.shipAuthor = shipAuthor;
        bsd.shipDesc = shipDesc;
        bsd.citgKeyHash = citgKeyHash;
        bsd.modulePlans = new System.Collections.Generic.List<ShipPlan.ModulePlan>();
        if (this.modulePlans != null)
        {
            foreach (ShipPlan.ModulePlan p in this.modulePlans)
                bsd.modulePlans.Add(p);
        }
        bsd.commandModuleLoc = new IntPair(this.commandModuleLoc.x, this.commandModuleLoc.y);
        if (hullPlan != null)
        {
            bsd.hullPlan = new int[hullPlan.GetLength(0), hullPlan.GetLength(1)];
            // Array.Copy walks both arrays in the same row-major order, and the dimensions match,
            // so each [x, y] cell lands in the same place.
            Array.Copy(hullPlan, bsd.hullPlan, hullPlan.Length);
        }
        else
            bsd.hullPlan = new int[0, 0];
        bsd.shipName = this.shipName;
        if (customTexture != null)
        {
            bsd.customTexture = new byte[customTexture.Length];
            customTexture.CopyTo(bsd.customTexture, 0);
        }
        else
            bsd.customTexture = null;
        if (customBumpMapTexture != null)
        {
            bsd.customBumpMapTexture = new byte[customBumpMapTexture.Length];
            customBumpMapTexture.CopyTo(bsd.customBumpMapTexture, 0);
        }
        else
            bsd.customBumpMapTexture = null;
        return bsd;
    }

    public string SaveShipBase64(){
        byte[] data = SaveShip();
        return Convert.ToBase64String(data);
    }
    public bool LoadShipBase64(string data){
        // Convert.FromBase64String throws on malformed text outside any try, so bad input gives an
        // exception instead of false.
        byte[] uncompressedData = Convert.FromBase64String(data);
        return LoadShip(uncompressedData);
    }

    public void SaveShip(string fullName){
        byte[] data = SaveShip();
        SaveGameManager.WriteData(data, fullName, false, false);
    }
    /// <summary>
    /// Output layout is the byte 10 (the NBT compound tag id), then the name "root" written by
    /// TagString.WriteString, then the compound body. LoadShip(byte[]) expects exactly this order.
    /// </summary>
    public byte[] SaveShip(){
        NBT.Tags.TagCompound root = new NBT.Tags.TagCompound();
        WriteData(root);
        MemoryStream stream = new MemoryStream();
        stream.WriteByte((byte)10);
        NBT.Tags.TagString.WriteString(stream, "root");
        root.writeTag(stream);
        byte[] data = stream.ToArray();
        stream.Close();
        return data;
    }
    /// <summary>
    /// Returns false for an empty file. A missing or unreadable file also gives false, because
    /// FileInfo.Length and the read throw inside the try.
    /// </summary>
    public bool LoadShip(string fullName){
        try{
            FileInfo info = new FileInfo (fullName);
            if (info.Length > 0) {
                byte[] uncompressedData = SaveGameManager.ReadData(fullName);
                return LoadShip (uncompressedData);
            }
        }catch(Exception e){
            return false;
        }
        return false;
    }
    /// <summary>
    /// The header id and name are read only to move past them and are never checked. On any
    /// exception the error is logged and false is returned, but fields that ReadData had already
    /// set keep their new values.
    /// </summary>
    public bool LoadShip(byte[] data){
        try{
            MemoryStream stream = new MemoryStream(data);
            byte id = (byte)stream.ReadByte();
            string name = NBT.Tags.TagString.ReadString(stream);
            NBT.Tags.TagCompound root = new NBT.Tags.TagCompound(stream);
            ReadData(root);
        }catch(Exception e){
            Debug.Log ("LoadShip: " + e.Message + "\n" + e.StackTrace);
            return false;
        }
        return true;
    }

    /// <summary>
    /// Builds an MD5 over the module types and positions, the hull grid and the command module
    /// position only. Ships that differ only in name, author, description, key hash or textures
    /// therefore get the same value. Unlike SaveShip, no header byte or name is written before the
    /// compound. Returns null if writing or hashing throws.
    /// </summary>
    public string GetGUIDRestricted(){
        NBT.Tags.TagCompound root = new NBT.Tags.TagCompound();
        Vector3[] modules = new Vector3[modulePlans.Count];
        int i = 0;
        foreach (ShipPlan.ModulePlan mp in this.modulePlans) {
            modules[i] = new Vector3((int)mp.moduleType, mp.locX, mp.locY);
            i++;
        }
        root.Add ("mps", new NBT.Tags.TagVector3Array (modules));
        if (this.hullPlan != null) {
            int w = this.hullPlan.GetLength (0);
            int h = this.hullPlan.GetLength (1);
            root.Add ("hw", new NBT.Tags.TagInt (w));
            root.Add ("hh", new NBT.Tags.TagInt (h));
            int[] intHullPlan = new int[w*h];
            for (int y=0; y < h; y++) {
                for (int x = 0; x < w; x++) {
                    // Flattened row by row; with w = 3, cell (2, 1) goes to index 2 + 1*3 = 5.
                    intHullPlan [x + y * w] = this.hullPlan [x, y];
                }
            }
            root.Add ("hp", new NBT.Tags.TagIntArray (intHullPlan));
        }
        root.Add ("cmx", new NBT.Tags.TagInt (this.commandModuleLoc.x));
        root.Add ("cmy", new NBT.Tags.TagInt (this.commandModuleLoc.y));
        MemoryStream stream = new MemoryStream();
        try{
            root.writeTag(stream);
            byte[] data = stream.ToArray();
            string result = SimpleMD5.Hash(data);
            stream.Close();
            return result;
        }catch(Exception e){
            try{
                stream.Close();
            }catch(Exception e2){}
            return null;
        }
    }

    /// <summary>
    /// Optional strings are reset to empty when missing. Hull, command module, modules, name and
    /// textures are left unchanged when their keys are absent, so loading into a reused object can
    /// keep old values.
    /// </summary>
    void ReadData(NBT.Tags.Tag tag) {
        this.shipType = (string)tag["s"];
        if (((NBT.Tags.TagCompound)tag).Contains ("a"))
            shipAuthor = (string)tag["a"];
        else
            shipAuthor = string.Empty;
        if (((NBT.Tags.TagCompound)tag).Contains ("d"))
            shipDesc = (string)tag["d"];
        else
            shipDesc = string.Empty;
        if (((NBT.Tags.TagCompound)tag).Contains ("ck"))
            citgKeyHash = (string)tag["ck"];
        else
            citgKeyHash = string.Empty;
        // The presence of "hw" is taken to mean that "hh" and "hp" exist too.
        if (((NBT.Tags.TagCompound)tag).Contains ("hw")) {
            int w = (int)tag ["hw"];
            int h = (int)tag ["hh"];
            int[] intHullPlan = (int[])tag ["hp"];
            hullPlan = new int[w, h];
            for (int i = 0; i < intHullPlan.Length; i++) {
                // Reverses the flattening in WriteData; with w = 3, index 5 becomes (5 % 3, 5 / 3)
                // = (2, 1).
                hullPlan [i % w, i / w] = intHullPlan [i];
            }
        }
        if (((NBT.Tags.TagCompound)tag).Contains ("cmx")) {
            int cmx = (int)tag ["cmx"];
            int cmy = (int)tag ["cmy"];
            commandModuleLoc = new IntPair (cmx, cmy);
        }
        if (((NBT.Tags.TagCompound)tag).Contains ("mps")) {
            Vector3[] modules = (Vector3[])tag["mps"];
            modulePlans = new System.Collections.Generic.List<ShipPlan.ModulePlan> ();
            foreach (Vector3 v in modules) {
                // Each Vector3 carries the module type, locX and locY as floats, which are cast
                // back to int here.
                ShipPlan.ModulePlan mp = new ShipPlan.ModulePlan ((ShipPlan.ModuleType)(int)v.x, (int)v.y, (int)v.z);
                modulePlans.Add (mp);
            }
        }
        if (((NBT.Tags.TagCompound)tag).Contains ("sn")) {
            shipName = (string)tag["sn"];
        }
        if (((NBT.Tags.TagCompound)tag).Contains ("ct")) {
            customTexture = (byte[])tag ["ct"];
        }
        if (((NBT.Tags.TagCompound)tag).Contains ("cbmt")) {
            customBumpMapTexture = (byte[])tag ["cbmt"];
        }
    }

    /// <summary>
    /// Keys here must match the keys in ReadData. Hull keys are written only for a non-null hull,
    /// and texture keys only for non-null arrays.
    /// </summary>
    NBT.Tags.TagCompound WriteData(NBT.Tags.TagCompound data) {
        data.Add("s", new NBT.Tags.TagString(this.shipType));
        data.Add ("a", new NBT.Tags.TagString (this.shipAuthor));
        data.Add ("d", new NBT.Tags.TagString (this.shipDesc));
        data.Add ("ck", new NBT.Tags.TagString (this.citgKeyHash));
        Vector3[] modules = new Vector3[modulePlans.Count];
        int i = 0;
        foreach (ShipPlan.ModulePlan mp in this.modulePlans) {
            modules[i] = new Vector3((int)mp.moduleType, mp.locX, mp.locY);
            i++;
        }
        data.Add ("mps", new NBT.Tags.TagVector3Array (modules));
        if (this.hullPlan != null) {
            int w = this.hullPlan.GetLength (0);
            int h = this.hullPlan.GetLength (1);
            data.Add ("hw", new NBT.Tags.TagInt (w));
            data.Add ("hh", new NBT.Tags.TagInt (h));
            int[] intHullPlan = new int[w*h];
            for (int y=0; y < h; y++) {
                for (int x = 0; x < w; x++) {
                    intHullPlan [x + y * w] = this.hullPlan [x, y];
                }
            }
            data.Add ("hp", new NBT.Tags.TagIntArray (intHullPlan));
        }
        data.Add ("cmx", new NBT.Tags.TagInt (this.commandModuleLoc.x));
        data.Add ("cmy", new NBT.Tags.TagInt (this.commandModuleLoc.y));
        data.Add ("sn", new NBT.Tags.TagString (this.shipName));
        if (this.customTexture != null) {
            data.Add ("ct", new NBT.Tags.TagByteArray (this.customTexture));
        }
        if (this.customBumpMapTexture != null) {
            data.Add ("cbmt", new NBT.Tags.TagByteArray (this.customBumpMapTexture));
        }
        return data;
    }
}
