/*
 * Keeps one memory cell's state: its type, its command text and a stack of the construct keys it
 * lies in, each with an IsEnd flag. Initial must run first, seeding the root key 0 that the other
 * members rely on; Push and PushRange grow the stack, PopRange and Remove cut it. Is_IfElse asks
 * the parent MemoryController about the cell after the nearest construct.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CellController : MonoBehaviour {
	public enum CellType { free, command, icon };
	public class Accessories{
		public int Index;
		public bool IsEnd;

		public Accessories(int _Index, bool _IsEnd){
			Index = _Index;
			IsEnd = _IsEnd;
		}
	}

	public CellType CurrentCellType;
	public string ParamsCommand = string.Empty;
	//<-- Конструкции, в которых лежит ячейка: 0 - корень, последняя - ближайшая
	public List<Accessories> ListAccessories;

	public int GetIndexLastAccessories{
		get{
			return ListAccessories[ListAccessories.Count-1].Index;
		}
	}

	//<-- If, за телом которого сразу идет Else того же уровня
	public bool Is_IfElse{
		get{
			MemoryController memory = transform.parent.GetComponent<MemoryController>();
			int next = memory.GetRealSize(GetIndexLastAccessories)+1;
			// When next equals the Memory object's child count, no cell follows and the answer is
			// false.
			if(next == transform.parent.childCount) return false;
			CellController nextCell = memory.GetCellControllerIndex(next);
			return nextCell.CurrentCellType == CellType.icon && nextCell.ListAccessories.Count == ListAccessories.Count
				&& memory.ListDictionaryDesigns[nextCell.GetIndexLastAccessories].type == MemoryController.TypeDesigns.Else;
		}
	}

	public void Initial(){
		ListAccessories = new List<Accessories>();
		ListAccessories.Add(new Accessories(0,false));
	}

	public void Push(int index, bool isEnd){
		ListAccessories.Add(new Accessories(index,isEnd));
	}

	public void PushRange(List<Accessories> list){
		ListAccessories.AddRange(list);
	}

	public List<Accessories> PeekRange(int level){
		// Skips the root: for keys [0,1,2,5] and level 3 it copies 1 and 2 with IsEnd cleared.
		return ListAccessories.GetRange(1, level-1).ConvertAll(x => new Accessories(x.Index, false));
	}

	public List<int> PeekRangeIndexs(int level){
		// The tail from position level-1: for [0,1,2,5] and level 3 it gives 2 and 5.
		return ListAccessories.GetRange(level-1, ListAccessories.Count-level+1).ConvertAll(x => x.Index);
	}

	public List<int> PopRange(int level){
		List<int> indexs = PeekRangeIndexs(level);
		ListAccessories.RemoveRange(level-1, indexs.Count);
		return indexs;
	}

	public bool IsIndexOf(int index){
		return ListAccessories.Exists(x => x.Index == index);
	}

	public void SetAccessoriesIndex(Accessories acc){
		// A key not in the list makes FindIndex give -1 and the indexer throw.
		ListAccessories[ListAccessories.FindIndex(x => x.Index == acc.Index)] = acc;
	}

	public void Remove(int index){
		ListAccessories.RemoveAll(x => x.Index == index);
	}
}
