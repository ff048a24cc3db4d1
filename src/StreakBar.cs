/*
 * Draws a streak as a row of pieces, reusing pieces made earlier and instantiating new ones only
 * when maxStreak exceeds the pool. Pieces past maxStreak stay hidden and are never destroyed.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

	public class StreakBar : MonoBehaviour
	{
		public GameObject streakPiecePrefab;
		
		public bool allowEmptyStreakZero;
		
		List<StreakPiece> streakPieces = new List<StreakPiece>();

		public void UpdateBar(int currStreak, int maxStreak)
		{
			HideAllPieces();
			for (int _ = 0; _ < maxStreak; _++)
			{
				StreakPiece streakPiece = null;
				if (_ < streakPieces.Count)
				{
					streakPiece = streakPieces[_];
				}
				else
				{
					GameObject streakPieceObj = Instantiate(streakPiecePrefab, transform, false);
					streakPiece = streakPieceObj.GetComponent<StreakPiece>();
					streakPieces.Add(streakPiece);
				}

				// With currStreak 2 and maxStreak 5 the states are Filled, Filled, Empty, None,
				// None. With currStreak 0, the first piece is Empty only when allowEmptyStreakZero
				// is set.
				StreakPiece.StreakPiceState state = StreakPiece.StreakPiceState.None;
				if (_ < currStreak)
				{
					state = StreakPiece.StreakPiceState.Filled;
				} 
				else if ( (allowEmptyStreakZero || currStreak > 0) && _ == currStreak)
				{
					state = StreakPiece.StreakPiceState.Empty;
				}
				
				streakPiece.gameObject.SetActive(true);
				streakPiece.SetState(state);
				// Only the piece at index maxStreak-1 is told it is the last piece.
				streakPiece.IsLastPiece(_==maxStreak-1);
			}
		}

		private void HideAllPieces()
		{
			for (int _ = 0, count = streakPieces.Count; _ < count; _++)
			{
				streakPieces[_].gameObject.SetActive(false);
			}
		}

	}
