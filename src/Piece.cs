/*
 * A board piece with a type, a column, a row and the number of cells it covers.
 */
using System;
using UnityEngine;

public class Piece
{
		public int type;
		public int col;//棋子对应的是列，行
		public int row;
		public int multipleValue = 1;//占位的大小
		
		/// <summary>
		/// Takes row before column, in the order (r, c, type, size).
		/// </summary>
		public Piece(int r,int c, int t,int mulvalue)
		{
				row = r;
				col = c;
				type = t;
				multipleValue = mulvalue;
				
		}
		//不会使用
		public Piece(int t, int c, int r)
		{
				
				// Takes type first and leaves multipleValue at 1.
				col = c;
				row = r;
				type = t;
		}
		//除非是统一定义产生的怪兽才会使用
		public void SetByString(string source){

				// The format is "type,col,row"; for example, "2,3,4" gives type 2, column 3, row
				// 4.
				string[] data = source.Split(',');
				type = int.Parse (data[0]);
				col = int.Parse (data[1]);
				row = int.Parse (data[2]);
		}
}
