/*
 * Share button. On press it finds the shared ShareSheetManager if none is assigned and shows the
 * pressed sprite. On release it saves a screenshot, passes the score as text and opens the share
 * sheet.
 */
using UnityEngine;
using NordeVex.Social;

public class FacebookButton : MenuButton
{
	public Sprite Up;
	public Sprite Down;
	public ShareSheetManager m_share;

	private void OnMouseDown() 
	{
		if ( m_share == null )
		{
			m_share = ShareSheetManager.Instance;
		}
		this.GetComponent<SpriteRenderer>().sprite = Down;
		bumpDown();
	}

	private void OnMouseUp() 
	{
		Application.CaptureScreenshot("GrapplingGarry.png");
		this.GetComponent<SpriteRenderer>().sprite = Up;
		m_share.setValue(Manager.GetScore().ToString());
		bumpUp();
		m_share.showShareSheet();
	}
}
