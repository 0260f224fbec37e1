/*
 * Holds portrait and uniform sprites and a pool of 24 characters that are lent out and returned.
 * The pool is built on the first request. GetCharacter marks the first free character as in use,
 * and ReturnCharacter frees it again.
 */
using UnityEngine;

public class Characters : MonoBehaviour {
	public Sprite[] femaleUniforms;
	public Sprite[] maleUniforms;
	public Sprite[] females;
	public Sprite[] males;

	[System.NonSerialized]
	public Character[] characters;
	
	public void Awake(){

	}

	/// <summary>
	/// Builds 12 female and 12 male interns, each gender using person indices 0 to 11 once. The
	/// array order decides which character GetCharacter hands out first.
	/// </summary>
	private void Init(){
		characters=new Character[24];
		characters[0]=new Character(Character.RANK.INTERN, true, false, 0);
		characters[1]=new Character(Character.RANK.INTERN, false, false,0);
		characters[2]=new Character(Character.RANK.INTERN, false, false, 1);
		characters[3]=new Character(Character.RANK.INTERN, true, false, 1);
		characters[4]=new Character(Character.RANK.INTERN, true, false, 2);
		characters[5]=new Character(Character.RANK.INTERN, true, false, 3);
		characters[6]=new Character(Character.RANK.INTERN, false, false, 2);
		characters[7]=new Character(Character.RANK.INTERN, true, false, 4);
		characters[8]=new Character(Character.RANK.INTERN, false, false, 3);
		characters[9]=new Character(Character.RANK.INTERN, false, false, 4);
		characters[10]=new Character(Character.RANK.INTERN, true, false, 5);
		characters[11]=new Character(Character.RANK.INTERN, false, false, 5);
		characters[12]=new Character(Character.RANK.INTERN, false, false, 6);
		characters[13]=new Character(Character.RANK.INTERN, true, false, 6);
		characters[14]=new Character(Character.RANK.INTERN, true, false, 7);
		characters[15]=new Character(Character.RANK.INTERN, false, false, 7);
		characters[16]=new Character(Character.RANK.INTERN, false, false, 8);
		characters[17]=new Character(Character.RANK.INTERN, false, false, 9);
		characters[18]=new Character(Character.RANK.INTERN, true, false, 8);
		characters[19]=new Character(Character.RANK.INTERN, true, false, 9);
		characters[20]=new Character(Character.RANK.INTERN, false, false, 10);
		characters[21]=new Character(Character.RANK.INTERN, true, false, 10);
		characters[22]=new Character(Character.RANK.INTERN, true, false, 11);
		characters[23]=new Character(Character.RANK.INTERN, false, false, 11);
	}

	/// <summary>
	/// Scans in array order and hands out the first character not in use, flagging it. It returns
	/// null once all 24 are out, so callers must handle null.
	/// </summary>
	public Character GetCharacter(){
		if(characters==null){
			Init();
		}
		foreach(Character c in characters){
			if(!c.inUse){
				c.inUse=true;
				return c;
			}
		}
		return null;
	}

	/// <summary>
	/// Clears the in-use flag without checking that the character came from this pool or was lent
	/// out.
	/// </summary>
	public void ReturnCharacter(Character c){
		c.inUse=false;
	}

	public void LateUpdate(){
	}
}
