/*
 * Shows an array of donations as a pooled list of cells, which are clones of a hidden template
 * placed under the template's own parent. Set hides every pooled cell first. An empty array then
 * shows only the empty text. Otherwise the pool grows as needed, and one cell is filled for each
 * donation, so leftover cells from a longer earlier list stay hidden. A profile click on any cell
 * opens the ProfileWindow for that id.
 */
using System.Collections.Generic;
using UnityEngine;

public class UiClanDonationsTabContent : UiTabContent
{
	[SerializeField] UiClanDonationsCell uiClanDonationsCellPrefab;
	[SerializeField] GameObject emptyText;

	List<UiClanDonationsCell> uiClanDonationsCells = new List<UiClanDonationsCell>();

	Response.Donation[] donations;

	protected override void Init()
	{
		base.Init();
		// The template stays inactive so that it never appears as a row; only its clones are
		// shown.
		uiClanDonationsCellPrefab.gameObject.SetActive( false );
	}

	public override void Show()
	{
		base.Show();
	}

	public void Set( Response.Donation[] data )
	{
		donations = data;
		for( int i = 0; i < uiClanDonationsCells.Count; i++ )
		{
			uiClanDonationsCells [i].gameObject.SetActive( false );
		}
		uiClanDonationsCellPrefab.gameObject.SetActive( false );

		if( donations.Length == 0 )
		{
			emptyText.SetActive( true );
			return;
		}
		else
		{
			emptyText.SetActive( false );
		}

		for( int i = 0; i < donations.Length; i++ )
		{

			// The pool grows only when it is short. For example, a pool of 3 cells given 5
			// donations gains 2 clones, and a later list of 2 reuses the first 2 cells and leaves
			// the rest hidden.
			if( uiClanDonationsCells.Count <= i )
			{
				UiClanDonationsCell temp = Instantiate<UiClanDonationsCell>( uiClanDonationsCellPrefab, uiClanDonationsCellPrefab.transform.parent );
				uiClanDonationsCells.Add( temp );
			}
			uiClanDonationsCells [i].gameObject.SetActive( true );
			uiClanDonationsCells [i].Set( donations [i] );
			// The handler is assigned with = rather than +=, so setting it again on reused cells
			// never stacks duplicate callbacks.
			uiClanDonationsCells [i].onClickProfile = OnClickProfileButton;
		}
	}

	public void HideCells()
	{
		for( int i = 0; i < uiClanDonationsCells.Count; i++ )
		{
			uiClanDonationsCells [i].gameObject.SetActive( false );
		}
	}

	void OnClickProfileButton( int id )
	{
		ProfileWindow profileWindow = WindowManager.Instance.GetWindow<ProfileWindow>();
		profileWindow.onClickCloseButton = () =>
		{
			profileWindow.Hide( true );
		};
		profileWindow.Show( id, true );
	}
}
