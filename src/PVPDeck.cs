/*
 * Turns the inherited JSON deck string into a cached list of ints and finds where an actor sits in
 * it. OnUpdated discards the cache so the next read reparses.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using AL;
using static _Datatable;

public class PVPDeck : LSHandler.DeckInfo
{
	protected List<int> m_Deck = null;

	public List<int> Deck
	{
		get {
			if (m_Deck == null)
			{
				if (this.sDeck != null)
				{
					// Each element goes through Convert.ToInt32, e.g. [3,0,7] becomes 3, 0, 7; a
					// null sDeck gives an empty list.
					IList list = (IList)Util.JsonDecode(this.sDeck);
					m_Deck = new List<int>();
					foreach (var item in list)
					{
						m_Deck.Add(Convert.ToInt32(item));
					}
				}
				else
				{
					m_Deck = new List<int>();
				}	
			}
			return m_Deck;
		}
	}

	//-------------------------
	// methods
	//-------------------------
	public int GetPlaceIndex(PVPActor actor)
	{
		return Deck.FindIndex(delegate(int el)
		                      {
			// Zero entries never match, and no match returns -1.
			if (el != 0 && actor.AlterServantTBL.ServantID == el)
			{
				return true;
			}
			return false;
		});
	}

	public override void OnUpdated()
	{
		base.OnUpdated ();	
		m_Deck = null;
	}
}
