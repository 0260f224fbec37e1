/*
 * Shows a character's head, uniform and rank-and-name text from the sprites on
 * GameSpace.instance.characters. Head sprites are chosen by person index and uniforms by rank,
 * split by gender.
 */
using UnityEngine;

public class CharacterPanel : MonoBehaviour {
	public UnityEngine.UI.Image characterHead;
	public UnityEngine.UI.Image characterBody;
	public UnityEngine.UI.Text characterText;

	private Character showingCharacter;

	public void ShowCharacter(Character c){
		if(!gameObject.activeSelf){
			gameObject.SetActive(true);
		}
		// Sprites are only swapped when the character changes. HideCharacter resets the stored
		// character, so the next show always redraws.
		if(c!=showingCharacter){
			if(c.female){
				characterHead.sprite=GameSpace.instance.characters.females[c.person];
				characterBody.sprite=GameSpace.instance.characters.femaleUniforms[(int)c.rank];
			}
			else{
				characterHead.sprite=GameSpace.instance.characters.males[c.person];
				characterBody.sprite=GameSpace.instance.characters.maleUniforms[(int)c.rank];
			}
			characterText.text=c.GetRankString() + "\n" + c.GetName();
			showingCharacter=c;
		}
	}

	public void HideCharacter(){
		if(gameObject.activeSelf){
			gameObject.SetActive(false);
		}
		showingCharacter=null;
	}
}
