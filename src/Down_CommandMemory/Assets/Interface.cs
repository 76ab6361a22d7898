/*
 * Holds the sprites and UI objects the scene sets and remembers the chosen command button;
 * FuncWindowOK closes the function window, adds a function sized by its slider and makes that
 * function's call button.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public class Interface : MonoBehaviour {
	public Sprite forIcon, whileIcon, doWhileIcon, ifIcon, ifElseIcon, funcIcon, NullMemoryCellCommandSprite;
	public Sprite FunctionCommandSprite; //<-- "$1": фон кнопки вызова функции
	public Transform MemoryCommandsList;
	public GameObject funcWindow;
	public MemoryController memoryController;
	public Sprite CurMemoryCommand;
	Image ChoosedCommand;

	public Image GetChoosedCommandSprite(){
		return ChoosedCommand;
	}

	public void HiddenAllLoopWindow(){
		funcWindow.SetActive(false);
	}

	//<-- OnClick кнопки команды из MemoryCommandsList
	public void ChooseCommand(Transform CommandButton){
		ChoosedCommand = CommandButton.FindChild("Background").GetComponent<Image>();
		CurMemoryCommand = ChoosedCommand.sprite;
	}

	//<-- OK окна функции
	public void FuncWindowOK(){
		funcWindow.SetActive(false);
		Slider slider = funcWindow.transform.GetChild(0).FindChild("CommandsAmountSlider").GetComponent<Slider>();
		// The cast cuts the slider value to an int, so 2.7 gives 2.
		memoryController.Add(MemoryController.TypeDesigns.Function, memoryController.EndIndexFunction, (int)slider.value);
		MemoryController.DictionaryDesigns function = memoryController.ListDictionaryDesigns[memoryController.EndListIndex-1];
		// Named "Function," plus the design's parametrs, the same name Act's Command looks up,
		// such as "Function,0"; the button is tinted with the design's colour.
		GameObject CallButton = new GameObject("Function," + function.parametrs);
		CallButton.transform.SetParent(MemoryCommandsList);
		GameObject Background = new GameObject("Background");
		Background.transform.SetParent(CallButton.transform);
		Image BackgroundImage = Background.AddComponent<Image>();
		BackgroundImage.sprite = FunctionCommandSprite;
		BackgroundImage.color = function.color;
	}
}
