/*
 * Checks the example's game end to end: each test builds a fresh Scene through Play, feeds it
 * action lines and reads back cells, designs, sprites, colours, console output or Parse's compiled
 * text. Cells turns the memory into keys and type letters so a whole layout fits one assertion.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// Each test lays out the example's scene and plays a player's actions on it; they share the engine stand-in's scene, so they run in one class.
public class MemoryTests {
	/// <summary>
	/// Act's replies are dropped here; tests needing one call scene.Act themselves.
	/// </summary>
	static Scene Play(int cells, params string[] actions){
		Scene scene = new Scene(cells);
		foreach(string action in actions){
			scene.Act(action);
		}
		return scene;
	}

	// Each cell as the constructs it lies in, then its type's first letter: "0.1.2f".
	static string Cells(Scene scene){
		List<string> cells = new List<string>();
		foreach(Transform cell in scene.memory.transform){
			CellController controller = cell.GetComponent<CellController>();
			// Letters are f, c or i for free, command or icon, in the Memory object's child order.
			cells.Add(string.Join(".", controller.ListAccessories.ConvertAll(a => a.Index)) + controller.CurrentCellType.ToString()[0]);
		}
		return string.Join(" ", cells);
	}

	[Fact]
	public void LayOutTheMemory(){
		Scene scene = Play(3);
		Assert.Equal("0f 0f 0f", Cells(scene));
		Assert.Equal(3, scene.memory.free_cell_amount);
		Assert.Equal(Color.grey, scene.memory.GetCellControllerIndex(0).transform.FindChild("main").GetComponent<Image>().color);
	}

	[Fact]
	public void AddFunctionThroughItsWindow(){
		Scene scene = Play(5);
		Assert.Equal("slider max 5", scene.Act("AddFunction 3"));
		Assert.Equal("slider max 2", scene.Act("AddFunction 1"));
		Assert.Equal(4, scene.memory.EndIndexFunction);
		Assert.False(scene.ui.funcWindow.activeSelf);
		// Five cells become seven children: three and one body cells, two function icons and one
		// free cell.
		Assert.Equal("0.1i 0.1f 0.1f 0.1f 0.2i 0.2f 0f", Cells(scene));
		Assert.Equal(1, scene.memory.free_cell_amount);
		Assert.Equal("$1", scene.ui.MemoryCommandsList.FindChild("Function,1").FindChild("Background").GetComponent<Image>().sprite.name);
	}

	[Fact]
	public void PlaceConstructWithColourAndMarker(){
		Scene scene = Play(6, "AddFunction 5", "Add For 1 2 3");
		Assert.Equal("0.1i 0.1.2i 0.1.2f 0.1.2f 0.1f 0.1f 0.1f 0f", Cells(scene));
		Assert.Equal(3, scene.memory.ListDictionaryDesigns[2].NestingLevel);
		Color color = scene.memory.ListDictionaryDesigns[2].color;
		Assert.Equal(color, scene.memory.GetCellControllerIndex(1).GetComponent<Image>().color);
		// The For's icon cell and a child named "2" on cell 3, its body's last, both carry the
		// design's colour.
		Assert.Equal(color, scene.memory.GetCellControllerIndex(3).transform.FindChild("2").GetComponent<Image>().color);
	}

	[Fact]
	public void PlaceCommandsFromTheirButtons(){
		Scene scene = Play(3, "AddFunction 3", "Command 1 Forward", "Command 2 Function,0");
		Assert.Equal("Forward", scene.memory.GetCellControllerIndex(1).transform.FindChild("main").GetComponent<Image>().sprite.name);
		Assert.Equal(scene.memory.ListDictionaryDesigns[1].color, scene.memory.GetCellControllerIndex(2).transform.FindChild("main").GetComponent<Image>().color);
		// Forward at 1 and a call to function 0 at 2 give "0(Forward,$0)".
		Assert.Equal("0(Forward,$0)", scene.memory.Parse());
	}

	[Fact]
	public void DeleteCommand(){
		Scene scene = Play(2, "AddFunction 2", "Command 1 Left", "Del 1");
		Assert.Equal("0.1i 0.1f 0.1f", Cells(scene));
		Assert.Equal("", scene.memory.GetCellControllerIndex(1).ParamsCommand);
	}

	[Fact]
	public void DeleteConstructFreesItsBodyInTheFunction(){
		Scene scene = Play(5, "AddFunction 5", "Add If 1 2 R.Здоровье > 5", "Command 2 Forward", "Del 1");
		Assert.Equal("0.1i 0.1f 0.1f 0.1f 0.1f 0.1f", Cells(scene));
		Assert.False(scene.memory.ListDictionaryDesigns.ContainsKey(2));
		// Deleting the If at 1 drops key 2 and leaves five free cells in the function, so its body
		// compiles empty.
		Assert.Equal("0()", scene.memory.Parse());
	}

	[Fact]
	public void DeleteFunctionTakesItsCallsAndButtonWhenNumberAndKeyDiffer(){
		Scene scene = Play(6, "AddFunction 3", "Add For 1 2 2", "AddFunction 3", "Command 2 Function,1", "Del 5");
		// Del 5 hits the second function's icon, whose button is "Function,1"; the call inside the
		// For goes, leaving "{0'2'}", and its cells return to the root free.
		Assert.Equal("0({0'2'})", scene.memory.Parse());
		Assert.Null(scene.ui.MemoryCommandsList.FindChild("Function,1"));
		Assert.Null(scene.ui.transform.FindChild("Function,1"));
		Assert.Equal("0.1i 0.1.2i 0.1.2f 0.1.2f 0.1f 0f 0f 0f", Cells(scene));
		Assert.Equal(3, scene.memory.free_cell_amount);
	}

	[Fact]
	public void GrowBodyInPlace(){
		Scene scene = Play(6, "AddFunction 5", "Add For 1 2 3");
		Assert.Equal("3", scene.Act("GetAddIndexBody 1"));
		scene.Act("Increase 1 2");
		Assert.Equal("0.1i 0.1.2i 0.1.2f 0.1.2f 0.1.2f 0.1.2f 0.1f 0f", Cells(scene));
		// Without a shift the body grows from 2 to 4 over the function's free cells.
		Assert.Equal(4, scene.memory.ListDictionaryDesigns[2].size);
	}

	[Fact]
	public void GrowWithShiftAndFunctionTakeGreyCells(){
		Scene scene = Play(6, "AddFunction 2", "Add For 1 1 3", "Command 3 Left", "Increase 1 2 shift");
		Assert.Equal("0.1i 0.1.2i 0.1.2f 0.1.2f 0.1.2f 0.1c 0f 0f", Cells(scene));
		// With the shift the For grows from 1 to 3 cells, Left moves on to cell 5, and the
		// function, key 1, grows to 4.
		Assert.Equal(4, scene.memory.ListDictionaryDesigns[1].size);
		scene.Act("AddFunction 1");
		scene.Act("IncreaseFunct 0 1");
		// IncreaseFunct 0 1 grows function 0 by one over the last free cell, leaving none.
		Assert.Equal("0.1i 0.1.2i 0.1.2f 0.1.2f 0.1.2f 0.1c 0.1f 0.3i 0.3f", Cells(scene));
		Assert.Equal(0, scene.memory.free_cell_amount);
	}

	[Fact]
	public void GrowWithShiftAtTheFunctionEndGrowsBoth(){
		Scene scene = Play(5, "AddFunction 2", "Add For 1 2 3", "Increase 1 1 shift");
		Assert.Equal("0.1i 0.1.2i 0.1.2f 0.1.2f 0.1.2f 0f 0f", Cells(scene));
		// The For fills the function to its end, so growing it by one also grows the function:
		// both reach 3.
		Assert.Equal(3, scene.memory.ListDictionaryDesigns[1].size);
		Assert.Equal(3, scene.memory.ListDictionaryDesigns[2].size);
	}

	[Fact]
	public void ShrinkFunctionBody(){
		Scene scene = Play(5, "AddFunction 4", "Command 4 Right");
		// Sizes are listed before the shrink; function 0 loses two of its four cells, Right at 4
		// among them, and three cells end free.
		Assert.Equal("sizes 1 2 3 4", scene.Act("Reduse 0 2"));
		Assert.Equal("0.1i 0.1f 0.1f 0f 0f 0f", Cells(scene));
		Assert.Equal(3, scene.memory.free_cell_amount);
	}

	[Fact]
	public void ShrinkConstructByTwoFreesBoth(){
		Scene scene = Play(6, "AddFunction 6", "Add For 1 3 3", "Reduse 1 2");
		Assert.Equal("0.1i 0.1.2i 0.1.2f 0.1f 0.1f 0.1f 0.1f 0.1f", Cells(scene));
		CellController end = scene.memory.GetCellControllerIndex(2);
		// The For's body goes from 3 to 1, and that last cell gets the IsEnd flag and the "2"
		// marker.
		Assert.True(end.ListAccessories[2].IsEnd && end.transform.FindChild("2"));
	}

	[Fact]
	public void Compile(){
		Scene scene = Play(4, "AddFunction 3", "Add For 1 1 3", "Command 2 Forward", "Add If 3 1 R.Здоровье > 5", "Command 4 Left",
			"Add Else 5 1", "Command 6 Right", "AddFunction 1", "Command 8 Function,0");
		// Functions join with ';' as "n(...)", commands with ',', a For with text 3 as {0'3'...},
		// If with Else as [condition'then'else], a call as $n.
		Assert.Equal("0({0'3'Forward},[R.hp>5'Left'Right]);1($0)", scene.Act("Parse"));
	}

	[Fact]
	public void CompileDelimitersAndIfAtTheMemoryEnd(){
		Scene scene = Play(3, "AddFunction 3", "Command 1 Forward", "Command 2 Left", "Add If 3 1 R.Заряд < 3", "Command 4 Right");
		Assert.Equal("0(Forward,Left,[R.charge<3'Right])", scene.memory.Parse());
	}

	[Fact]
	public void IfWhoseElseIsDeletedCompilesAsPlainIf(){
		Scene scene = Play(4, "AddFunction 4", "Add If 1 1 R.Заряд < 3", "Add Else 3 1", "Command 2 Left", "Command 4 Right");
		Assert.Equal("0([R.charge<3'Left'Right])", scene.memory.Parse());
		scene.Act("Del 3");
		// With the Else deleted, its Right drops out and the If keeps only its then part.
		Assert.Equal("0([R.charge<3'Left])", scene.memory.Parse());
	}

	[Fact]
	public void ConditionsTranslate(){
		MemoryController memory = Play(1).memory;
		// Spaces drop out and each Russian word becomes the name the asserts show.
		Assert.Equal("R.charge<R.hp", memory.ToRealCondition("R.Заряд < R.Здоровье"));
		Assert.Equal("R.compas!=R.pick", memory.ToRealCondition("R.Направление != R.Кристалы"));
		Assert.Equal("R.ra.North==E.rr.Left", memory.ToRealCondition("R.Дальномер.Север == E.ЛокДальномер.Слева"));
	}

	[Fact]
	public void DebugSampleLogsEachCell(){
		StringWriter log = new StringWriter();
		// Output is captured while PushMe runs, then standard output is restored with AutoFlush so
		// later writes still appear.
		System.Console.SetOut(log);
		Play(6, "PushMe");
		System.Console.SetOut(new StreamWriter(System.Console.OpenStandardOutput()){AutoFlush = true});
		Assert.EndsWith("0  1  icon\n0  1  2  icon\n0  1  2} free\n0  1  free\n0  1  3  icon\n0  1  3} free\n0  1  free\n0  1} free\n0  free\n0 1\n1 2\n2 3\n3 3\n\n", log.ToString().Replace("\r", ""));
	}
}
