/*
 * Stores a grid of cells, each holding an int value and a mark flag, in a flat array sized by
 * InitData. Every accessor takes a 1-based column and row and turns them into an index in
 * row-major order. Out-of-range reads give -1 from GetData and true from IsMark, and out-of-range
 * writes are ignored. CheckPosition3X3 uses GetData to look for three equal values in a line.
 */
using UnityEngine;
using System;

public class DataTable : MonoBehaviour {
	private Data[] tableData = new Data[0];
	
	private int _columnSize = 1;
	private int _rowSize	= 1;
	
	public enum MoveResult
	{
		Changed,
		Reversed,
		None
	}
	
	[Serializable]
	public class Data
	{
		public bool bMark;
		public int nData;
	};
	
	private int DataCount
	{
		get { return _columnSize * _rowSize ; }
	}
	
	/// <summary>
	/// The table must be set up here before any access; each call replaces every cell with a new
	/// Data, so earlier values and marks are lost.
	/// </summary>
	public void InitData(int columnSize, int rowSize)
	{
		_columnSize = columnSize;
		
		_rowSize = rowSize;
		
		Array.Resize<Data>(ref tableData, DataCount);
	
		for (int i = 0 ; i < tableData.Length ; i++ )
		{
			tableData[i] = new Data();
		}
	}
	
	/// <summary>
	/// Get the data.
	/// </summary>
	/// <returns>
	/// the data.
	/// </returns>
	/// <param name='column'>
	/// Column.
	/// </param>
	/// <param name='row'>
	/// Row.
	/// </param>
	public int GetData(int column, int row)
	{
		if(0 >= column || _columnSize < column || 0 >= row || _rowSize < row)
		{
			return -1;
		}
		
		// Row-major index: with _columnSize 6, column 2 and row 3 give 6*2+1 = 13.
		int index = _columnSize * (row -1 ) + column -1;
		
		if(DataCount <index || 0 > index)
		{
			return -1;
		}
		
		return tableData[index].nData;
	}
	
	public void SetData(int column, int row, int data)
	{
		if(0 >= column || _columnSize < column || 0 >= row || _rowSize < row)
		{
			return ;
		}
		
		int index = _columnSize * (row -1 ) + column -1;
		
		if(DataCount <index || 0 > index)
		{
			return ;
		}
		
		tableData[index].nData = data;
	}
	
	/// <summary>
	/// Counts how many cells share the value at (column,row), looking up to two cells each way:
	/// first along the column, then along the row. For example, if (3,2), (3,3) and (3,4) all hold
	/// 5, the vertical count reaches 3 and the result is true. Neighbours off the grid read as -1,
	/// which ends that direction.
	/// </summary>
	public bool CheckPosition3X3(int column, int row)
	{
		int data = GetData(column, row);
		
		
		
		int count = 0;
		int result = 0;
		
		count = 1;
		for(int i = 0 ; i < 2; ++i)
		{
			result = GetData ( column, row-(i+1));
			
			if(  result != data)
			{
				break;
			}
			
			++count;
		}
		
		
		
		for(int i = 0 ; i < 2; ++i)
		{
			result = GetData ( column, row+(i+1));
			
			if(  result != data)
			{
				break;
			}
			
			++count;
		}
		
		
		if(count >= 3)
		{
			return true;	
		}

		
		
		// The count starts again here, so vertical and horizontal matches are never added
		// together.
		count = 1;
		for(int i = 0 ; i < 2; ++i)
		{
			result = GetData ( column-(i+1), row);
			
			if(  result != data)
			{
				break;
			}
			
			++count;
		}
		
		for(int i = 0 ; i < 2; ++i)
		{
			result = GetData ( column+(i+1), row);
			
			if(  result != data)
			{
				break;
			}
			
			++count;
		}

		
		if(count >= 3)
		{
			return true;	
		}
			
		
		return false;
	}
	
	
	
	public bool IsMark(int column, int row)
	{
		// Cells off the grid report as marked.
		if(0 >= column || _columnSize < column || 0 >= row || _rowSize < row)
		{
			return true;
		}
		
		int index = _columnSize * (row -1 ) + column -1;
		
		if(DataCount <index || 0 > index)
		{
			return true;
		}
		
		return tableData[index].bMark;
	}
	
	public void Mark(int column, int row)
	{
		if(0 >= column || _columnSize < column || 0 >= row || _rowSize < row)
		{
			return ;
		}
		
		int index = _columnSize * (row -1 ) + column -1;
		
		if(DataCount <index || 0 > index)
		{
			return ;
		}
		
		tableData[index].bMark = true;
	}
	
	public void UnMark(int column, int row)
	{
		if(0 >= column || _columnSize < column || 0 >= row || _rowSize < row)
		{
			return ;
		}
		
		int index = _columnSize * (row -1 ) + column -1;
		
		if(DataCount <index || 0 > index)
		{
			return ;
		}
		
		tableData[index].bMark = false;
	}
	
	public void DebugTableData()
	{
		string log = string.Empty;
		// Rows are printed from 7 down to 1 whatever _rowSize is; rows outside the grid print as
		// -1.
		for(int i = 7 ; i >= 1; --i)
		{
			string s = string.Empty;
			
			for(int j =1 ; j <= _columnSize; ++j)
			{
				s+= GetData(j, i ).ToString() + ", ";
			}
			
			log += s + "\n";
		}
		
		
		Debug.Log(log);
	}

	public void DebugTableMark()
	{
		string log = string.Empty;
		for(int i = 7 ; i >= 1; --i)
		{
			string s = string.Empty;
			
			for(int j =1 ; j <= _columnSize; ++j)
			{
				s+= IsMark(j, i ).ToString() + ", ";
			}
			
			log += s + "\n";
		}
		
		
		Debug.Log(log);
	}
}
