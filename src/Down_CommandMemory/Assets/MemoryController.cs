/*
 * Keeps a column of memory cells (the children of this object, each with a CellController) in
 * which nested designs such as If, Else, loops and functions cover runs of cells, and turns that
 * column into a linear program string. Each cell holds a stack of accessory indices, innermost
 * last, that point into ListDictionaryDesigns. Add, Del, Increase, IncreaseFunct and Reduse change
 * both the sibling order of the cells and those stacks, so the two must stay in step. Parse walks
 * the cells in order and closes each design at the last cell that carries its index. Initial must
 * run before any other call.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

/// <summary>
/// Relies on a scene object named "TGame" that carries the Interface component holding the icons,
/// sprites and command lists used here.
/// </summary>
public class MemoryController : MonoBehaviour {
	public enum TypeDesigns { None, If, Else, For, While, DoWhile, Function, Command};
	/// <summary>
	/// Describes one placed design. size is the number of body cells, NestingLevel is one more than
	/// the accessory depth of the cell it was placed on, and parametrs holds the condition text,
	/// the loop parameter or the function number.
	/// </summary>
	public class DictionaryDesigns{
		public TypeDesigns type;
		public int size;
		public Color color = new Color(0,0,0,1);
		public int NestingLevel = 1;
		public string parametrs = string.Empty;

		/// <summary>
		/// Defaults give the root design with key 0 that Initial creates: type None, size 1, level
		/// 1.
		/// </summary>
		public DictionaryDesigns(TypeDesigns _type = TypeDesigns.None, int _size = 1, int _NestingLevel = 1, string _parametrs=""){
			type = _type;
			size = _size;
			NestingLevel = _NestingLevel;
			parametrs = _parametrs;
		}

		public void SetColor(Color _color){
			color = _color;
		}
	}

	/// <summary>
	/// Filled in Start; Add uses it to read the command the player has selected.
	/// </summary>
	Interface interfaceController;
	/// <summary>
	/// free_cell_amount is the pool of unused cells: Function creation takes cells from it, and
	/// deleting or shrinking top-level bodies returns cells to it.
	/// </summary>
	public int free_cell_amount,
				All_Count_Cell;
	/// <summary>
	/// Keyed by the accessory index that cells store; key 0 is the root design and EndListIndex is
	/// the next key Add will use.
	/// </summary>
	public Dictionary<int, DictionaryDesigns> ListDictionaryDesigns;
	public Dictionary<TypeDesigns,Sprite> TypeToIcon;
	public int EndListIndex;
	/// <summary>
	/// Next function number; Add writes it into a new function's parametrs, and the function-call
	/// commands refer back to it as "$N".
	/// </summary>
	public int CountFunction;
	public List<Color> Colors;
	public int IndexCurColors;
	/// <summary>
	/// Filled by GetReduseListIndexs and read by Reduse, so it must be rebuilt for the same target
	/// before each Reduse call.
	/// </summary>
	public Dictionary<int,int> TargetReduseIndex;
	public int EndIndexFunction;
	/// <summary>
	/// Filled by Parse: maps a function number to the child index of that function's icon cell.
	/// </summary>
	public Dictionary<int,int> GetNumberFunction;

	void Start () {
		free_cell_amount = 0;
		All_Count_Cell = 0;
		interfaceController = GameObject.Find("TGame").GetComponent<Interface>();
	}

	/// <summary>
	/// Resets all the bookkeeping, registers root design 0 so that every Del lookup of a top-level
	/// cell's innermost accessory finds a key, and initialises each child cell.
	/// </summary>
	public void Initial(int all_count_cell){
		All_Count_Cell = all_count_cell;
		free_cell_amount = All_Count_Cell;
		EndListIndex = 0;
		ListDictionaryDesigns = new Dictionary<int, DictionaryDesigns>();
		ListDictionaryDesigns.Add(EndListIndex, new DictionaryDesigns());
		EndListIndex++;

		TypeToIcon = new Dictionary<TypeDesigns, Sprite>();
		Interface InterfaceScript = GameObject.Find("TGame").GetComponent<Interface>();
		TypeToIcon.Add(TypeDesigns.For,InterfaceScript.forIcon);
		TypeToIcon.Add(TypeDesigns.While, InterfaceScript.whileIcon);
		TypeToIcon.Add(TypeDesigns.DoWhile,InterfaceScript.doWhileIcon);
		TypeToIcon.Add(TypeDesigns.If,InterfaceScript.ifIcon);
		TypeToIcon.Add(TypeDesigns.Else, InterfaceScript.ifElseIcon);
		TypeToIcon.Add(TypeDesigns.Function, InterfaceScript.funcIcon);

		// Each line of the literal is split on commas into three 0–255 values, and each value is
		// divided by 255 to give a Unity Color component.
		Colors = new List<Color>();
		string cs = 
	@"0,0,0
		233,21,21
		75,84,255
		42,201,30
		255,207,24
		81,247,235
		182,244,94
		220,112,203
		67,253,125
		117,175,242
		173,122,217
		249,149,153
		217,188,74
		231,70,177
		78,186,159
		186,246,163
		217,173,75
		74,142,173
		148,202,224
		234,142,78
		172,230,77
		238,113,107
		230,86,228
		251,211,113
		83,113,250
		234,212,186
		249,157,160";
		string[] colores = cs.Split('\n');
		foreach(string s in colores){
			string[] rgb = s.Split(',');
			float r_=float.Parse(rgb[0])/255;
			float g_=float.Parse(rgb[1])/255;
			float b_=float.Parse(rgb[2])/255;
			Color col = new Color(r_,g_,b_);
			Colors.Add(col);
		}
		IndexCurColors = 0;
		// Only direct children are visited, and each of them must carry a CellController.
		foreach(Transform child in this.transform){
			child.GetComponent<CellController>().Initial();
		}
	}

	/// <summary>
	/// The colours are handed out in list order and wrap to index 0 after the last one, so with 27
	/// entries the 28th call returns the first colour again.
	/// </summary>
	public Color GetRandomColor(){
		Color col = Colors[IndexCurColors];
		if(IndexCurColors==Colors.Count-1)
			IndexCurColors = 0;
		else
			IndexCurColors++;
		return col;
	}

	/// <summary>
	/// Counts the free cells in the whole column whose innermost accessory is the same design as
	/// the given cell's, which means the free slots in that cell's own body.
	/// </summary>
	public int GetFreeCell(int IndexCell){
		int num = 0;
		int EndIndex = GetCellControllerIndex(IndexCell).GetIndexLastAccessories;
		foreach(Transform transform in this.transform){
			CellController cellTarget = transform.GetComponent<CellController>();
			if(cellTarget.GetIndexLastAccessories == EndIndex && cellTarget.CurrentCellType == CellController.CellType.free){
				num++;
			}
		}
		return num;
	}

	public CellController GetCellControllerIndex(int indexTarget){
		return this.gameObject.transform.GetChild(indexTarget).GetComponent<CellController>();
	}

	/// <summary>
	/// Builds a fixed sample layout: a function on cell 0 with five cells, then an If at cell 1 and
	/// an Else at cell 4, one cell each.
	/// </summary>
	public void PushMe(){
		Add(TypeDesigns.Function, 0, 5);
		Add(TypeDesigns.If, 1, 1);
		Add(TypeDesigns.Else, 4, 1);
	}

	/// <summary>
	/// Places a command into a cell, or wraps sizeDesigns cells in a new design. A design gets a
	/// marker child and a new icon cell inserted above its body at TargetCellIndex.
	/// </summary>
	public void Add(TypeDesigns typeDesigns, int TargetCellIndex, int sizeDesigns = 1, string parametrs = ""){
		CellController cellController = GetCellControllerIndex(TargetCellIndex);
		int CurrentBodyLevel = cellController.ListAccessories.Count;
		// A command only changes the target cell itself. If the selected sprite is named "$1", it
		// is a call to a function, and the function number is taken from the second comma field of
		// the parent object's name.
		if(typeDesigns==TypeDesigns.Command){
			cellController.gameObject.transform.FindChild("main").GetComponent<Image>().sprite =
			GameObject.Find("TGame").GetComponent<Interface>().CurMemoryCommand;
			parametrs = GameObject.Find("TGame")
					.GetComponent<Interface>().CurMemoryCommand.name;
			if(interfaceController.GetChoosedCommandSprite().sprite.name=="$1"){
				cellController.gameObject.transform.FindChild("main").GetComponent<Image>().color = interfaceController.GetChoosedCommandSprite().color;
				parametrs = "$" + interfaceController.GetChoosedCommandSprite().gameObject.transform.parent
				.name.Split(',')[1];
			}else{
				cellController.gameObject.transform.FindChild("main").GetComponent<Image>().color = Color.black;
			}
			cellController.CurrentCellType = CellController.CellType.command;
			cellController.ParamsCommand = parametrs;
		}else{
		// The colour is taken even for non-function designs, so every design advances the colour
		// cursor by one.
		Color randColor = GetRandomColor();
		if(typeDesigns == TypeDesigns.Function){
			parametrs = CountFunction.ToString();
			CountFunction++;
			free_cell_amount-=sizeDesigns;
		}
		// The design is registered under EndListIndex before any cell is touched, because Push
		// below records that key on each body cell.
		DictionaryDesigns dictDesigns = new DictionaryDesigns(typeDesigns, sizeDesigns, CurrentBodyLevel + 1, parametrs);
		dictDesigns.SetColor(randColor);
		ListDictionaryDesigns.Add(EndListIndex,dictDesigns);

		// Inside an existing body (depth other than 1), the loop first claims consecutive free
		// cells of that same body, starting at the target and stopping at the first cell that does
		// not qualify.
		int SearchI = cellController.gameObject.transform.GetSiblingIndex();
		List<Transform> ListToRemove = new List<Transform>();
		bool find = false;
		bool laster_modify = false;

		while( sizeDesigns != 0 && (CurrentBodyLevel != 1)){
			CellController curCellController = this.transform.GetChild(SearchI).GetComponent<CellController>();
			if(curCellController.CurrentCellType == CellController.CellType.free
			&& curCellController.GetIndexLastAccessories == cellController.GetIndexLastAccessories)
			{
				// If the last claimed cell is the one carrying the enclosing body's end marker, it
				// is flagged so that the list can be reordered to keep it at the bottom.
				if(sizeDesigns == 1 && curCellController.ListAccessories[curCellController.ListAccessories.Count - 1].IsEnd == true){
					laster_modify = true;
				}
				ListToRemove.Add(this.transform.GetChild(SearchI));
				find = true;
			}else{
				break;
			}
			sizeDesigns--;
			SearchI++;
		}
		// Push is given false here; which cell gets the end flag is decided later by list
		// position, not by claim order.
		ListToRemove.ForEach(x => {
			x.GetComponent<CellController>().Push(EndListIndex,false);
			});
		//<-- Обработка последнего объекта, чтобы сдвинуть { например IF(){}
		if(laster_modify){
			List<Transform> ListIsFix = new List<Transform>();
			Transform end = ListToRemove[ListToRemove.Count-1];
			ListIsFix.Add(end);
			for(int i = 0; i < ListToRemove.Count-1; i++){
				ListIsFix.Add(ListToRemove[i]);
			}
			ListToRemove = ListIsFix;
		}
		// When every needed cell was found in place, the cell that will land at the bottom is
		// marked as the end of the new design.
		if(find){
			CellController lastController = ListToRemove[0].GetComponent<CellController>();
			if(sizeDesigns == 0){
				lastController.ListAccessories[lastController.ListAccessories.Count-1].IsEnd = true;
			}
		}
		// Any cells still missing are taken from the tail of the column, from the last child
		// backwards. Example: with 20 children and 3 missing, children 19, 18 and 17 are taken,
		// and only child 19 is pushed with the end flag.
		for(int j=this.transform.childCount-1; j >= this.transform.childCount-sizeDesigns; j--){
			this.transform.GetChild(j).FindChild("main").GetComponent<Image>().color = Color.white;
			ListToRemove.Add(this.transform.GetChild(j));
			// Tail cells first receive the enclosing design's accessory range, so they join the
			// same body as the target before the new index is pushed.
			this.transform.GetChild(j).GetComponent<CellController>().PushRange(cellController.PeekRange(CurrentBodyLevel));
			this.transform.GetChild(j).GetComponent<CellController>().Push(EndListIndex, j == this.transform.childCount-1);
		}

		Interface InterfaceScript = GameObject.Find("TGame").GetComponent<Interface>();

		// The marker is named after the design key, which is how Reduse, Increase and Del later
		// find it with FindChild. It is attached to ListToRemove[0], the future bottom cell.
		GameObject accessory = new GameObject();
		accessory.name = EndListIndex.ToString();
		accessory.transform.SetParent(ListToRemove[0]);
		accessory.transform.SetSiblingIndex(1);
		accessory.AddComponent<Image>();
		accessory.AddComponent<LayoutElement>();
		accessory.GetComponent<Image>().type = Image.Type.Tiled;
		accessory.GetComponent<LayoutElement>().preferredWidth = 7;
		accessory.GetComponent<Image>().sprite = InterfaceScript.NullMemoryCellCommandSprite;
		accessory.GetComponent<Image>().color = randColor;

		// Each cell is moved to TargetCellIndex in turn, which pushes the earlier ones down and
		// reverses the list. For [19, 18, 17] the final order from TargetCellIndex is 17, 18, 19.
		foreach(Transform child in ListToRemove){
			child.SetSiblingIndex(TargetCellIndex);
		}
		// The icon cell is instantiated last and placed at TargetCellIndex, so it sits directly
		// above the body. It carries the same range plus the new key but is typed icon.
		GameObject iconCell = (GameObject)Instantiate(Resources.Load("CellCommand"), this.transform.position, this.transform.rotation);
		iconCell.transform.SetParent(this.transform);
		CellController CC = iconCell.GetComponent<CellController>();
		CC.Initial();
		CC.PushRange(cellController.PeekRange(CurrentBodyLevel));
		CC.Push(EndListIndex,false);
		CC.CurrentCellType = CellController.CellType.icon;
		iconCell.name = "Cell_Begin_" + typeDesigns.ToString();
		iconCell.transform.SetSiblingIndex(TargetCellIndex);
		iconCell.transform.FindChild("main").GetComponent<Image>().sprite = TypeToIcon[typeDesigns];
		iconCell.GetComponent<Image>().color = randColor;
		// The key is advanced only after the design is fully built, so the key stays unique for
		// the next Add.
		EndListIndex++;

	}
	// Runs for commands as well as for designs.
	Debug();
	}

	/// <summary>
	/// Logs each cell's accessory indices, with "}" after end markers and then the cell type,
	/// followed by every design key and its nesting level.
	/// </summary>
	public void Debug(){
		string debug_line = string.Empty;
		foreach(Transform fromChild in this.transform){
			foreach(CellController.Accessories acc in fromChild.GetComponent<CellController>().ListAccessories){
				debug_line+=acc.Index;
				if(acc.IsEnd==true){
					debug_line+="} ";
				}else{
					debug_line+="  ";
				}
			}
			debug_line += fromChild.GetComponent<CellController>().CurrentCellType.ToString()+"\n";
		}

		foreach(KeyValuePair<int, DictionaryDesigns> tmp in ListDictionaryDesigns){
			debug_line += tmp.Key + " " + tmp.Value.NestingLevel + '\n';
		}
		UnityEngine.Debug.Log(debug_line);
	}

	/// <summary>
	/// The design of the cell's innermost accessory is read first, so that key must exist even when
	/// the cell holds a command.
	/// </summary>
	public void Del(int TargetCellIndex){
		CellController cellController = GetCellControllerIndex(TargetCellIndex);
		int EndIndex_ = cellController.GetIndexLastAccessories;
		TypeDesigns CurdesigType = ListDictionaryDesigns[EndIndex_].type;
		int CurLvl = ListDictionaryDesigns[EndIndex_].NestingLevel;
		DictionaryDesigns tmp_DictD = ListDictionaryDesigns[EndIndex_];
		Interface InterfaceScript = GameObject.Find("TGame").GetComponent<Interface>();



		// Deleting an icon removes the whole design. Deleting a command just empties that cell.
		// Free cells fall through to default and change nothing.
		switch(cellController.CurrentCellType){
			case CellController.CellType.icon :
				for(int i=0; i<this.gameObject.transform.childCount; i++){
					Transform child = this.gameObject.transform.GetChild(i);
					CellController child_controller = child.GetComponent<CellController>();
					// Every cell that carries the design's index is visited, including cells of
					// designs nested inside it.
					if(child_controller.IsIndexOf(EndIndex_)){
						if(child_controller.CurrentCellType == CellController.CellType.icon){
							GameObject ChildOne = child.gameObject;
							ChildOne.transform.SetParent(GameObject.Find("TGame").transform);
							Destroy(ChildOne);
							// SetParent removes the child from this transform at once, so indices
							// shift and i is stepped back to re-read the same slot.
							i--;
						}else{
							// For a function, the matching "$1" entry in the interface command
							// list is destroyed. Every command cell whose "$N" parameter names
							// this function is then deleted through a recursive Del.
							if(CurdesigType == TypeDesigns.Function){
								int GetIndexFun = -1;
								child_controller.transform.FindChild("main").GetComponent<Image>().color = Color.grey;
								foreach(Transform c in InterfaceScript.MemoryCommandsList){
									UnityEngine.Debug.Log(c.name);
									if(c.FindChild("Background").GetComponent<Image>().sprite.name == "$1"){
										string[] arg = c.name.Split(',');
										if(arg.Length > 1 && int.Parse(arg[1]) == int.Parse(tmp_DictD.parametrs)){
											GetIndexFun = int.Parse(arg[1]);
											c.SetParent(GameObject.Find("TGame").transform);
											Destroy(c.gameObject);
											break;
										}
									}
								}
								if(GetIndexFun != -1){
									foreach(Transform child_1 in this.transform){
										CellController curChild = child_1.GetComponent<CellController>();
										CellController.CellType curChildType = curChild.CurrentCellType;
										if(curChildType== CellController.CellType.command){
											string[] ParseParams = curChild.ParamsCommand.Split('$');
											if(ParseParams.Length > 1){
												string getOneParam = ParseParams[1];
												if(int.Parse(getOneParam) == GetIndexFun){
													Del(child_1.GetSiblingIndex());
												}
											}
										}
									}
								}
							}

								// When the deleted icon has exactly two accessories (root plus
								// itself), the design is top level, and each body cell is counted
								// back into the free pool.
								if(cellController.ListAccessories.Count == 2){
									free_cell_amount++;
								}
									child_controller.CurrentCellType = CellController.CellType.free;
									child_controller.ParamsCommand = string.Empty;
									child_controller.transform.FindChild("main").GetComponent<Image>().sprite =
										GameObject.Find("TGame").GetComponent<Interface>().NullMemoryCellCommandSprite;
									
								// Function cells are greyed and sent to the end of the column; i
								// is stepped back because the next cell has slid into this slot.
								if(tmp_DictD.type == TypeDesigns.Function){
									child_controller.transform.FindChild("main").GetComponent<Image>().color = Color.grey;
									child_controller.transform.SetSiblingIndex(this.transform.childCount);
									i--;
								}else{
									child_controller.transform.FindChild("main").GetComponent<Image>().color = Color.white;
								}
								// Marker objects for the indices from this level down are
								// destroyed. PopRange then removes those indices, and their
								// designs are dropped from the dictionary as well, which also
								// clears nested designs.
								foreach(int iii in child_controller.PeekRangeIndexs(CurLvl)){
									if(child_controller.transform.FindChild(iii.ToString())){
										GameObject ChildOne = child_controller.transform.FindChild(iii.ToString()).gameObject;
										ChildOne.transform.SetParent(GameObject.Find("TGame").transform);
										Destroy(ChildOne);
									}
								}
								List<int> GetPopElement = child_controller.PopRange(CurLvl);
								foreach(int GPE in GetPopElement){
									ListDictionaryDesigns.Remove(GPE);
								}
						}
					}
				}
				break;
			// Restores the empty-cell look: null sprite, Sliced image type and white colour.
			case CellController.CellType.command :
				cellController.CurrentCellType = CellController.CellType.free;
				cellController.ParamsCommand = string.Empty;
				cellController.gameObject.transform.FindChild("main").GetComponent<Image>().sprite =
					GameObject.Find("TGame").GetComponent<Interface>().NullMemoryCellCommandSprite;
				cellController.gameObject.transform.FindChild("main").GetComponent<Image>().type = Image.Type.Sliced;
				cellController.gameObject.transform.FindChild("main").GetComponent<Image>().color = Color.white;
				break;
				
			default : break;
		}
		Debug();
	}

	/// <summary>
	/// Collects the sizes by which the target design's body can be shrunk and records, for each
	/// size, the child index where the cut would start.
	/// </summary>
	public List<int> GetReduseListIndexs(int TargetCellIndex){
		List<int> List = new List<int>();
		TargetReduseIndex = new Dictionary<int, int>();
		int TargetcAmount = GetCellControllerIndex(TargetCellIndex).ListAccessories.Count;
		int TargetEI = GetCellControllerIndex(TargetCellIndex).GetIndexLastAccessories;
		int endIndexBody = GetEndIndexBody(TargetCellIndex);
		int count_for_reduse = 0;
	// Walks up from the body's last cell. count_for_reduse counts only non-icon cells, so it gives
	// how many cells would be removed if the cut started here.
	for(int i = endIndexBody; i>TargetCellIndex; i--){
		CellController cc = GetCellControllerIndex(i);
		if(cc.CurrentCellType != CellController.CellType.icon){
			count_for_reduse++;
		}
		// Valid cut points are cells belonging directly to this body, or icons of designs nested
		// one level deeper (their accessory count minus one equals the target's count).
		if(cc.GetIndexLastAccessories == TargetEI){
			List.Add(count_for_reduse);
			TargetReduseIndex.Add(count_for_reduse, i);
		}else if(cc.CurrentCellType == CellController.CellType.icon 
			&& (cc.ListAccessories.Count-1)==TargetcAmount){
			List.Add(count_for_reduse);
			TargetReduseIndex.Add(count_for_reduse, i);
		}
	}
		return List;
	}

	/// <summary>
	/// Size must be a key produced by the latest GetReduseListIndexs call for this target, or the
	/// dictionary lookup throws.
	/// </summary>
	public void Reduse(int TargetCellIndex, int Size){
		int endIndexBody = GetEndIndexBody(TargetCellIndex);
		// The cell just above the cut becomes the new end: the design's marker moves there from
		// the old last cell, and that cell is flagged with IsEnd.
		int ForAddIndex = TargetReduseIndex[Size]-1;
		Transform ForAccessories = GetCellControllerIndex(ForAddIndex).transform;
		int TargetEI = GetCellControllerIndex(TargetCellIndex).GetIndexLastAccessories;
		Transform cc = this.transform.GetChild(endIndexBody);
		int curLVL = ListDictionaryDesigns[TargetEI].NestingLevel;
		Transform lastAccessories = cc.FindChild(TargetEI.ToString());
		lastAccessories.SetParent(ForAccessories);
		GetCellControllerIndex(ForAddIndex).SetAccessoriesIndex(new CellController.Accessories(TargetEI, true));

		bool isFirst = false;
		// Deletes the recorded cells in the dictionary's enumeration order and stops right after
		// the entry keyed by Size.
		foreach(KeyValuePair<int, int> entry in TargetReduseIndex){
			if(entry.Key == Size){
				isFirst = true;
			}
			Del(entry.Value);
			if(isFirst) break;
		}
		// The freed cells are reinitialised. For a top-level design they are greyed and moved to
		// the end, always from the same index because each move shifts the next cell into it.
		// Otherwise they get the parent range and stay in the parent body.
		List<CellController.Accessories> curRange = GetCellControllerIndex(TargetCellIndex).PeekRange(curLVL-1);
		for(int i = TargetReduseIndex[Size]; i < TargetReduseIndex[Size]+Size; i++){
			CellController newCell = GetCellControllerIndex(GetCellControllerIndex(TargetCellIndex).ListAccessories.Count == 2 ? TargetReduseIndex[Size] : i);
			newCell.Initial();
			if(GetCellControllerIndex(TargetCellIndex).ListAccessories.Count == 2){
				newCell.transform.FindChild("main").GetComponent<Image>().color = Color.grey;
				newCell.transform.SetSiblingIndex(this.transform.childCount);
			}else{
				newCell.PushRange(curRange);
			}
		}
		// Only top-level designs return cells to the free pool.
		if(GetCellControllerIndex(TargetCellIndex).ListAccessories.Count == 2){
			free_cell_amount+=Size;
		}
		ListDictionaryDesigns[TargetEI].size -= Size;
		Debug();
	}

	/// <summary>
	/// With Shift true, GetAddIndexBody returns free_cell_amount, so the slider's maximum is the
	/// number of unused cells.
	/// </summary>
	public void AddFunction(){
		Interface InterfaceScript = GameObject.Find("TGame").GetComponent<Interface>();
		InterfaceScript.HiddenAllLoopWindow();
		InterfaceScript.funcWindow.SetActive(true);
		InterfaceScript.funcWindow.transform.GetChild(0).FindChild("CommandsAmountSlider").
			GetComponent<Slider>().maxValue = GetAddIndexBody(this.transform.childCount - free_cell_amount, true);
		// Records the child index where the unused cells begin, counting the free cells as a block
		// at the end of the column.
		EndIndexFunction = this.transform.childCount - free_cell_amount;
	}
	
	/// <summary>
	/// Without Shift, counts consecutive free cells from the target that sit at the same depth,
	/// stopping at the first cell that is not one. With Shift, returns the free pool size.
	/// </summary>
	public int InBody(int TargetCellIndex, bool Shift = false){
		int cnt = 0;
		if(Shift == false){
			CellController targetCell = GetCellControllerIndex(TargetCellIndex);
			int amountAccesories = targetCell.ListAccessories.Count;
			int i;
			CellController newcc;
			for(i = TargetCellIndex; i < this.transform.childCount; i++){
				newcc = GetCellControllerIndex(i);
				if(newcc.CurrentCellType == CellController.CellType.free && amountAccesories == newcc.ListAccessories.Count){
					cnt++;
				}else{
					break;
				}
			}
		}else{
			cnt = free_cell_amount;
		}
		return cnt;
	}

	/// <summary>
	/// Counts free cells after the body's end that lie one level shallower, i.e. in the parent
	/// body, and stops at the first cell at another depth.
	/// </summary>
	public int GetAddIndexBody(int TargetCellIndex, bool Shift = false){
		int cnt = 0;
		if(Shift == false){
			CellController targetCell = GetCellControllerIndex(TargetCellIndex);
			int amountAccesories = targetCell.ListAccessories.Count;
			int endIndexBody = GetEndIndexBody(TargetCellIndex);
			int i;
			CellController newcc = null;
			for(i = endIndexBody+1; i < this.transform.childCount; i++){
				newcc = GetCellControllerIndex(i);
				if((amountAccesories-1)==newcc.ListAccessories.Count){
					if(newcc.CurrentCellType == CellController.CellType.free){
						cnt++;
					}
				}else{
					break;
				}
			}
		}else{
			cnt = free_cell_amount;
		}
		return cnt;
	}

	/// <summary>
	/// Returns the index of the last cell after the target that carries the target's innermost
	/// design, or 1 if no such cell exists.
	/// </summary>
	public int GetEndIndexBody(int TargetCellIndex){
		CellController accessorCell = GetCellControllerIndex(TargetCellIndex);
		int TargetEI = accessorCell.GetIndexLastAccessories;
		int endIndexBody = 1;
		for(int i = TargetCellIndex+1; i < this.transform.childCount; i++){
			if(GetCellControllerIndex(i).IsIndexOf(TargetEI)){
				endIndexBody = i;
			}
		}
		return endIndexBody;
	}

	/// <summary>
	/// Grows a function body by Size cells after its current end. Each new cell either uses a free
	/// cell in place or pulls the column's last child into position. The marker moves to the newest
	/// cell, and the pool shrinks by Size.
	/// </summary>
	public void IncreaseFunct(int TargetCellIndex, int Size, bool Shift = false, bool stop = false){
		CellController targetCell = GetCellControllerIndex(TargetCellIndex);
		int CountID = this.transform.childCount-1;

		int TargetEI = targetCell.GetIndexLastAccessories;
		int endIndexBody = GetEndIndexBody(TargetCellIndex);

		List<CellController.Accessories> curRange = targetCell.PeekRange(targetCell.ListAccessories.Count);

		int i_min = endIndexBody+1;
		CellController c2 = GetCellControllerIndex(i_min);
		CellController c1 = GetCellControllerIndex(endIndexBody);
		Transform acc = c1.transform.FindChild(TargetEI.ToString());

		// Goes over positions endIndexBody+1 through endIndexBody+Size inclusive; the marker ends
		// on the last one.
		for(; i_min <= endIndexBody+Size; i_min++){
			c2 = GetCellControllerIndex(i_min);
			if(c2.CurrentCellType == CellController.CellType.free){
				c2.transform.FindChild("main").GetComponent<Image>().color = Color.white;
				
				acc.SetParent(this.transform.GetChild(i_min));
				acc.SetSiblingIndex(1);
				targetCell.SetAccessoriesIndex(new CellController.Accessories(TargetEI, false));
				acc.parent.GetComponent<CellController>().Push(int.Parse(acc.name), true);
				
			}else{
				// A non-free cell is left alone. Instead the column's last child is reset to root
				// plus the target's range and inserted right after the body's old end.
				c2 = GetCellControllerIndex(CountID);
				c2.ListAccessories = new List<CellController.Accessories>();
				c2.ListAccessories.Add(new CellController.Accessories(0,false));
				c2.PushRange(curRange);
				c2.gameObject.transform.SetSiblingIndex(endIndexBody+1);
				acc.SetParent(this.transform.GetChild(i_min));
				acc.SetSiblingIndex(1);
				c2.transform.FindChild("main").GetComponent<Image>().color = Color.white;
			}
		}
		ListDictionaryDesigns[TargetEI].size += Size;
		free_cell_amount-=Size;
	}

	/// <summary>
	/// Grows a design by Size cells. With Shift, cells are pulled from the tail of the column.
	/// Without Shift, the end marker moves over following free cells.
	/// </summary>
	public void Increase(int TargetCellIndex, int Size, bool Shift = false, bool stop = false){
		CellController targetCell = GetCellControllerIndex(TargetCellIndex);
		int CountID = this.transform.childCount-1;

		int TargetEI = targetCell.GetIndexLastAccessories;
		int endIndexBody = GetEndIndexBody(TargetCellIndex);

		List<CellController.Accessories> curRange = targetCell.PeekRange(targetCell.ListAccessories.Count);

		CellController tmp = GetCellControllerIndex(endIndexBody);
		if(Shift == true){
			List<Transform> LightList = new List<Transform>();
			bool find_delmtr=false;
			List<int> Reverser = new List<int>();
			// The last body cell may carry markers of several designs. Those before TargetEI's
			// marker are detached to be moved to the new last cell, and those after it are
			// collected for the enclosing designs.
			if(tmp.transform.childCount>2){
				foreach(Transform child in tmp.gameObject.transform){
					if(child.name != "main" && child.name != TargetEI.ToString() && find_delmtr==false){
						LightList.Add(child);
						tmp.Remove(int.Parse(child.name));
					}else if(find_delmtr==true){
						Reverser.Add(int.Parse(child.name));
					}
					if(child.name == TargetEI.ToString()){
						find_delmtr = true;
					}
				}
				// Enclosing designs are grown one cell each, in reverse collection order. Only the
				// first of them gets Shift, and only if it is top level; stop=true keeps the
				// recursion from reaching this branch again.
				Reverser.Reverse();
				int count_rev = 0;
				foreach(int i1 in Reverser){
					foreach(Transform child in this.transform){
						if(child.GetComponent<CellController>().GetIndexLastAccessories == i1){
							Increase(child.GetSiblingIndex(), 1, (count_rev==0 && child.GetComponent<CellController>().ListAccessories.Count==2), true);
							count_rev+=1;
							break;
						}
					}
				}
				// Once the enclosing designs have been grown, the target itself grows by one cell
				// through the non-Shift path, and the method returns.
				if(find_delmtr == true && stop==false){
					Increase(TargetCellIndex, 1);
					return;
				}
			}
			
			CellController LastD = null;
			// Each pass takes the current last child, gives it the target's range and inserts it
			// at endIndexBody, before the old end cell.
			for(int i = 0; i < Size; i++){
				LastD = GetCellControllerIndex(CountID);
				LastD.ListAccessories = new List<CellController.Accessories>();
				LastD.ListAccessories.Add(new CellController.Accessories(0,false));
				LastD.PushRange(curRange);
				LastD.gameObject.transform.SetSiblingIndex(endIndexBody);
				LastD.transform.FindChild("main").GetComponent<Image>().color = Color.white;
			}
			foreach(Transform child in LightList){
				child.SetParent(LastD.transform);
				LastD.Push(int.Parse(child.name), true);
				
			}
			// Every design in the target's range, the target included, grows by Size.
			foreach(CellController.Accessories it in curRange){
				ListDictionaryDesigns[it.Index].size += Size;
			}
			free_cell_amount-=Size;
		}else{
		// Moves the end marker onto each free cell within Size positions of the body's end. The
		// size grows by Size whatever number of cells were free.
		int i_min = endIndexBody+1;
		CellController c2 = GetCellControllerIndex(i_min);
		CellController c1 = GetCellControllerIndex(endIndexBody);
		Transform acc = c1.transform.FindChild(TargetEI.ToString());

		for(; i_min <= endIndexBody+Size; i_min++){
			c2 = GetCellControllerIndex(i_min);
			if(c2.CurrentCellType == CellController.CellType.free){
				acc.SetParent(this.transform.GetChild(i_min));
				acc.SetSiblingIndex(1);
				targetCell.SetAccessoriesIndex(new CellController.Accessories(TargetEI, false));
				acc.parent.GetComponent<CellController>().Push(int.Parse(acc.name), true);
				
			}
		}
		ListDictionaryDesigns[TargetEI].size += Size;
		}
		Debug();
	}

	/// <summary>
	/// True for a non-empty string whose last character is neither ' nor (. Parse uses it to put a
	/// comma between items, so "0(A" gets a comma before the next item while "0(" does not.
	/// </summary>
	public bool IsStopDelimetr(string STR){
		if(STR.Length == 0) return false;
		return "'(".IndexOf(STR[STR.Length-1])==-1;
	}

	/// <summary>
	/// Expects at least three space-separated tokens and joins them with no separator. A dotted
	/// token keeps its prefix and maps the member name to a short code, and rangefinder members
	/// also map a direction. Example: "a.Здоровье &gt; 5" gives "a.hp&gt;5".
	/// </summary>
	public string ToRealCondition(string com){
		string res = string.Empty;
		string[] args = com.Split(' ');
		for(int i = 0; i < 3; i++){
			string[] def = args[i].Split('.');
			string init = string.Empty;
			string com_ = string.Empty;
			// An unrecognised member name adds nothing after the prefix and dot.
			if(def.Length > 1){
				init = def[0];
				res += init + '.';
				com_ = def[1];
				switch(com_){
					case "Направление" : res += "compas"; break;
					case "Здоровье": res += "hp"; break;
					case "Заряд": res += "charge"; break;
					case "Кристалы" : res += "pick"; break;
					case "Дальномер" : res += ("ra." );
						switch(def[2]){
							case "Север": res+= "North"; break;
							case "Юг": res+= "South"; break;
							case "Запад": res+= "West"; break;
							case "Восток": res+= "East"; break;
							case "Вверх": res+= "Top"; break;
							case "Вниз": res+= "Bottom"; break;
						}
					break;
					case "ЛокДальномер" : res += ("rr." ); 
						switch(def[2]){
							case "Впереди": res+= "Forward"; break;
							case "Сзади": res+= "Backward"; break;
							case "Слева": res+= "Left"; break;
							case "Справа": res+= "Right"; break;
						}
					break;
				}
			}else{
				// Operators and literals are copied as they are.
				res += def[0];
			}
		}
		return res;
	}

	/// <summary>
	/// Returns the index of the last cell carrying the design, where Parse must emit its closer, or
	/// 0 if none carries it.
	/// </summary>
	public int GetRealSize(int targetIndex){
		int post = 0;
		foreach(Transform tmp in this.transform){
					if(tmp.GetComponent<CellController>().IsIndexOf(targetIndex)){
						post = tmp.GetSiblingIndex();
					}
		}
		return post;
	}

	/// <summary>
	/// Emits cells in column order: icons open constructs and push "endIndex,closer" onto a stack,
	/// commands append their parameters, and free cells add nothing. Example: function 0 with
	/// commands A and B gives "0(A,B)".
	/// </summary>
	public string Parse(){
		GetNumberFunction = new Dictionary<int, int>();
		string res = string.Empty;

		int funcCount = 0;
		CellController tmp2 = null;
		int GetPost = 0;
		Stack<string> dive = new Stack<string>();
		Transform tmp = null;
		char delimetr = '\'';

		for(int i1 = 0; i1 < this.transform.childCount; i1++){
			tmp = this.transform.GetChild(i1);
			tmp2 = tmp.GetComponent<CellController>();
			switch (tmp2.CurrentCellType){
			case CellController.CellType.icon : 
				int EndIndex__ = tmp2.GetIndexLastAccessories;
				DictionaryDesigns dicsD = ListDictionaryDesigns[EndIndex__];
				TypeDesigns types = dicsD.type;
					switch(types){
					// An If opens "[" + condition + "'". If the cell's Is_IfElse flag is set, it
					// closes with "'" so the following Else body continues the bracket. Otherwise
					// it closes with "]".
					case TypeDesigns.If:
						if(IsStopDelimetr(res)){
							res+=',';
						}
						res+="[";
						res+=ToRealCondition(dicsD.parametrs)+delimetr;
						GetPost = GetRealSize(EndIndex__);
						if(tmp2.Is_IfElse == true)
							dive.Push(GetPost+",'"); else
							dive.Push(GetPost+",]");
						break;

					// An Else writes no opener; its body follows the If's "'" and closes with "]".
					case TypeDesigns.Else:
						if(IsStopDelimetr(res)){
							res+=',';
						}

						GetPost = GetRealSize(EndIndex__);
						dive.Push(GetPost+",]");
						break;

					// Loops open with "{0'" + parameter + "'" for For, or "{1'" + condition + "'"
					// for While, and close with "}".
					case TypeDesigns.For: 
						if(IsStopDelimetr(res)){
							res+=',';
						}
						res+="{0"+delimetr+dicsD.parametrs+delimetr;
						GetPost = GetRealSize(EndIndex__);
						dive.Push(GetPost+",}");
						break;

					case TypeDesigns.While:
						if(IsStopDelimetr(res)){
							res+=',';
						}
						res+="{1"+delimetr+ToRealCondition(dicsD.parametrs)+delimetr;
						GetPost = GetRealSize(EndIndex__);
						dive.Push(GetPost+",}");
						break;

					// DoWhile writes nothing and pushes no closer.
					case TypeDesigns.DoWhile:
						break;

					// Functions are separated by ";" and written as "N(" ... ")". A repeated
					// function number makes the Add to GetNumberFunction throw.
					case TypeDesigns.Function:
						if(funcCount!=0)
							res+=";";
						string paramFun = dicsD.parametrs;
						GetNumberFunction.Add(int.Parse(dicsD.parametrs), i1);
						res+=paramFun+"(";
						funcCount++;
						GetPost = GetRealSize(EndIndex__);
						dive.Push(GetPost+",)");
						break;
					}
				break;
			case CellController.CellType.command : 
					if(IsStopDelimetr(res)){
						res+=',';
					}
					res+=tmp2.ParamsCommand;
				break;
			}
			// After each cell, every construct whose last cell is this one is closed. The stack is
			// last-in first-out, so nested constructs ending on the same cell close innermost
			// first.
			while(dive.Count > 0){
				string[] line = dive.Peek().Split(',');
				if(int.Parse(line[0]) == i1){
					dive.Pop();
					res+=line[1];
				}else{
					break;
				}
				}
		}
		return res;
	}
}
