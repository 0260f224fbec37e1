/*
 * A left/right selector over a list of strings. It keeps the selected index, shows the chosen
 * string and raises onClick after every arrow press. Start wires the two arrow buttons, and
 * selectedChoice's setter refreshes the text.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class Chooser : MonoBehaviour {
	public Button leftButton;
	public Button rightButton;
	public Text text;
	private int _selectedChoice;
	public int selectedChoice{
		get{return _selectedChoice;}
		set{
			_selectedChoice=value;
			SetText();
		}
	}

	public List<string> choices;

	[Serializable]
	public class ButtonClickedEvent : UnityEvent {}
	
	// Event delegates triggered on click.
	[SerializeField]
	private ButtonClickedEvent m_OnClick = new ButtonClickedEvent();
	
	public ButtonClickedEvent onClick
	{
		get { return m_OnClick; }
		set { m_OnClick = value; }
	}

	void Start(){

		SetText();
		leftButton.onClick.AddListener(LeftButtonClick);
		rightButton.onClick.AddListener(RightButtonClick);
	}

	/// <summary>
	/// A value not in the list leaves the selection unchanged; with duplicates the first match
	/// wins.
	/// </summary>
	public void SetSelectedChoice(string val){
		for(int i=0; i<choices.Count; i++){
			if(val==choices[i]){
				selectedChoice=i;
				break;
			}
		}
	}

	public string GetSelectedChoice(){
		return choices[selectedChoice];
	}

	/// <summary>
	/// The click event fires even when already at the first choice and nothing changed.
	/// </summary>
	public void LeftButtonClick(){
		if(selectedChoice>0){
			selectedChoice--;
		}
		m_OnClick.Invoke();
	}
	
	public void RightButtonClick(){
		if(selectedChoice<choices.Count-1){
			selectedChoice++;
		}
		m_OnClick.Invoke();
	}

	/// <summary>
	/// An out-of-range index, including an empty list, shows empty text.
	/// </summary>
	private void SetText(){
		if(selectedChoice>=0 && selectedChoice < choices.Count){
			text.text=choices[selectedChoice];
		}
		else{
			text.text=string.Empty;
		}
	}
}
