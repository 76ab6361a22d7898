// Does Unity's part for the game and no more: lays out what the scene and the CellCommand prefab hold
// (art is blank sprites with names), sends Start to the scripts, and passes the player's actions to the game.
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class Scene {
	public MemoryController memory;
	public Interface ui;

	/// <summary>
	/// Art is only a named sprite, so tests tell art apart by sprite.name, as "Forward" or "$1".
	/// </summary>
	static Sprite Art(string name){
		Sprite sprite = new Sprite();
		sprite.name = name;
		return sprite;
	}

	static GameObject Child(Transform parent, string name){
		GameObject child = new GameObject(name);
		child.transform.SetParent(parent);
		return child;
	}

	public Scene(int cells){
		GameObject game = new GameObject("TGame");
		ui = game.AddComponent<Interface>();
		ui.forIcon = Art("For");
		ui.whileIcon = Art("While");
		ui.doWhileIcon = Art("DoWhile");
		ui.ifIcon = Art("If");
		ui.ifElseIcon = Art("Else");
		ui.funcIcon = Art("Function");
		ui.NullMemoryCellCommandSprite = Art("Null");
		ui.FunctionCommandSprite = Art("$1");
		ui.MemoryCommandsList = Child(game.transform, "MemoryCommandsList").transform;
		// ChooseCommand looks for a child named "Background" holding an Image, so each button
		// keeps that shape; the sprite takes the command's name.
		foreach(string command in new string[]{"Forward", "Left", "Right"}){
			Child(Child(ui.MemoryCommandsList, command).transform, "Background").AddComponent<Image>().sprite = Art(command);
		}
		ui.funcWindow = Child(game.transform, "funcWindow");
		// Act and FuncWindowOK reach the slider through GetChild(0), so "Panel" must stay the
		// window's first child.
		Child(Child(ui.funcWindow.transform, "Panel").transform, "CommandsAmountSlider").AddComponent<Slider>();
		ui.funcWindow.SetActive(false);

		GameObject prefab = new GameObject("CellCommand");
		prefab.AddComponent<CellController>();
		prefab.AddComponent<Image>();
		Child(prefab.transform, "main").AddComponent<Image>().color = Color.grey;
		Resources.Assets["CellCommand"] = prefab;

		memory = Child(game.transform, "Memory").AddComponent<MemoryController>();
		ui.memoryController = memory;
		for(int i = 0; i < cells; i++){
			((GameObject)Object.Instantiate(prefab, memory.transform.position, memory.transform.rotation)).transform.SetParent(memory.transform);
		}
		// Start is sent before Initial gets the cell count; this stub's SendMessage calls the
		// method named Start on each component of the Memory object.
		memory.SendMessage("Start");
		memory.Initial(cells);
	}

	// One action of the player, as the README lists them; returns what it prints.
	public string Act(string line){
		// An empty line gives one empty word, answered by the empty case; a missing argument makes
		// the array index throw.
		string[] w = line.Split(' ');
		switch(w[0]){
			case "AddFunction":
				memory.AddFunction();
				Slider slider = ui.funcWindow.transform.GetChild(0).FindChild("CommandsAmountSlider").GetComponent<Slider>();
				// The max is read after AddFunction and before the value is set: five cells give
				// 5, then 2 after a three-cell function.
				float max = slider.maxValue;
				slider.value = int.Parse(w[1]);
				ui.FuncWindowOK();
				return "slider max " + max;
			case "Add":
				// Words are type, index, size, then the text: "Add If 1 2 R.Здоровье > 5" places
				// If at 1 with size 2 and text "R.Здоровье > 5", rejoined since it held spaces.
				memory.Add((MemoryController.TypeDesigns)System.Enum.Parse(typeof(MemoryController.TypeDesigns), w[1]), int.Parse(w[2]), int.Parse(w[3]), string.Join(" ", w.Skip(4)));
				return "";
			case "Command":
				// The button is chosen before Add runs; names are "Forward", "Left", "Right" or
				// "Function,N", and an unknown one makes FindChild give null and ChooseCommand
				// throw.
				ui.ChooseCommand(ui.MemoryCommandsList.FindChild(w[2]));
				memory.Add(MemoryController.TypeDesigns.Command, int.Parse(w[1]));
				return "";
			case "Del":
				memory.Del(int.Parse(w[1]));
				return "";
			case "Increase":
				// Any fourth word, such as "shift", sets the flag.
				memory.Increase(int.Parse(w[1]), int.Parse(w[2]), w.Length > 3);
				return "";
			case "IncreaseFunct":
				memory.IncreaseFunct(int.Parse(w[1]), int.Parse(w[2]));
				return "";
			case "Reduse":
				// Sizes are taken before Reduse changes them.
				string sizes = string.Join(" ", memory.GetReduseListIndexs(int.Parse(w[1])));
				memory.Reduse(int.Parse(w[1]), int.Parse(w[2]));
				return "sizes " + sizes;
			case "InBody":
				return memory.InBody(int.Parse(w[1])).ToString();
			case "GetAddIndexBody":
				return memory.GetAddIndexBody(int.Parse(w[1])).ToString();
			case "GetFreeCell":
				return memory.GetFreeCell(int.Parse(w[1])).ToString();
			case "PushMe":
				memory.PushMe();
				return "";
			case "Parse":
				return memory.Parse();
			case "":
				return "";
		}
		return "no such action: " + w[0];
	}
}
