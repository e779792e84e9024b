// Plain stand-in for the game's servers (which can't be had), loopback only: the 7x7 gem board
// the stand-in server deals and plays on (b[row, col] = gem type 1..6, row 0 at the top; 0 marks
// an emptied cell).
using System;
using System.Collections.Generic;
using System.Text;

namespace StandIn
{
    public static class Board
    {
        public const int Size = 7;

        /// <summary>A board with no match of 3 and at least one legal move.</summary>
        public static int[,] New(Random rng)
        {
            int[,] b = new int[Size, Size];
            do
            {
                for (int r = 0; r < Size; r++)
                    for (int c = 0; c < Size; c++)
                        b[r, c] = rng.Next(1, 7);
            } while (Matches(b).Count > 0 || Moves(b).Count == 0);
            return b;
        }

        /// <summary>Every cell in a row or column run of 3 or more, top row first.</summary>
        public static List<(int r, int c)> Matches(int[,] b)
        {
            bool[,] hit = new bool[Size, Size];
            for (int r = 0; r < Size; r++)
            {
                for (int c = 0; c < Size; c++)
                {
                    int t = b[r, c];
                    if (t == 0) continue;
                    if (c + 2 < Size && b[r, c + 1] == t && b[r, c + 2] == t) hit[r, c] = hit[r, c + 1] = hit[r, c + 2] = true;
                    if (r + 2 < Size && b[r + 1, c] == t && b[r + 2, c] == t) hit[r, c] = hit[r + 1, c] = hit[r + 2, c] = true;
                }
            }
            List<(int, int)> cells = new List<(int, int)>();
            for (int r = 0; r < Size; r++)
                for (int c = 0; c < Size; c++)
                    if (hit[r, c]) cells.Add((r, c));
            return cells;
        }

        /// <summary>The swaps of two neighbours (r1, c1, r2, c2) that make a match.</summary>
        public static List<int[]> Moves(int[,] b)
        {
            List<int[]> moves = new List<int[]>();
            for (int r = 0; r < Size; r++)
            {
                for (int c = 0; c < Size; c++)
                {
                    if (c + 1 < Size && Makes(b, r, c, r, c + 1)) moves.Add(new[] { r, c, r, c + 1 });
                    if (r + 1 < Size && Makes(b, r, c, r + 1, c)) moves.Add(new[] { r, c, r + 1, c });
                }
            }
            return moves;
        }

        static bool Makes(int[,] b, int r1, int c1, int r2, int c2)
        {
            Swap(b, r1, c1, r2, c2);
            bool made = Matches(b).Count > 0;
            Swap(b, r1, c1, r2, c2);
            return made;
        }

        public static void Swap(int[,] b, int r1, int c1, int r2, int c2)
        {
            int t = b[r1, c1];
            b[r1, c1] = b[r2, c2];
            b[r2, c2] = t;
        }

        /// <summary>
        /// Drops the gems of each column onto the emptied cells and fills the top with new gems;
        /// gives the new cells, per column from the lowest up, as the client stacks them.
        /// </summary>
        public static List<(int r, int c)> Fall(int[,] b, Random rng)
        {
            List<(int, int)> added = new List<(int, int)>();
            for (int c = 0; c < Size; c++)
            {
                int to = Size - 1;
                for (int r = Size - 1; r >= 0; r--)
                {
                    if (b[r, c] != 0) b[to--, c] = b[r, c];
                }
                for (int r = to; r >= 0; r--)
                {
                    b[r, c] = rng.Next(1, 7);
                    added.Add((r, c));
                }
            }
            return added;
        }

        /// <summary>"row#col#type#1" for every cell, comma-joined, as the arena board reads it.</summary>
        public static string Text(int[,] b)
        {
            StringBuilder s = new StringBuilder();
            for (int r = 0; r < Size; r++)
                for (int c = 0; c < Size; c++)
                    s.Append(s.Length > 0 ? "," : "").Append(r).Append('#').Append(c).Append('#').Append(b[r, c]).Append("#1");
            return s.ToString();
        }

        /// <summary>"col#row#type" for every cell, comma-joined, as OfflineServer.SetupDiamondBoard reads it.</summary>
        public static string HuntText(int[,] b)
        {
            StringBuilder s = new StringBuilder();
            for (int r = 0; r < Size; r++)
                for (int c = 0; c < Size; c++)
                    s.Append(s.Length > 0 ? "," : "").Append(c).Append('#').Append(r).Append('#').Append(b[r, c]);
            return s.ToString();
        }
    }
}
