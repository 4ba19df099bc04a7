/*
 * Drives the purchase dialog: showing it hides the puzzle list and info button, and hiding it
 * brings them back. The buttons close the dialog and pass purchase or restore on to the
 * PuzzlePurchaseManager found by tag, if there is one. SetIsDisplayed can run before Unity has
 * called Awake, so it initialises the dialog itself.
 */
using System;
using UnityEngine;

[Serializable]
public class PurchaseDialog : MonoBehaviour
{
    public GameObject m_puzzleList;
    public GameObject m_infoButton;
    public SpriteText m_restoreText;
    public SpriteText m_descriptionText;
    private GameObject m_gameObject;
    private PositionGUIByWorldPoint m_screenPlacement;
    private bool m_awake; // = false
    
    public virtual void Awake()
    {
        m_awake = true;
        m_gameObject = this.gameObject;
        m_screenPlacement = (PositionGUIByWorldPoint) this.GetComponent(typeof(PositionGUIByWorldPoint));
    }
    
    public virtual void SetIsDisplayed(bool isDisplayed)
    {
        // Covers a call made while the object is still inactive and Awake has not run yet; the
        // dialog text is set only on this path.
        if (!m_awake)
        {
            Awake();
            m_descriptionText.Text = @"Unlock all puzzles and
remove advertisements?";
            m_descriptionText.UpdateCamera();
            m_restoreText.Text = @"Already purchased?
Restore your access!";
            m_restoreText.UpdateCamera();
        }
        m_gameObject.SetActiveRecursively(isDisplayed);
        if (isDisplayed)
        {
            // Placement is forced when shown, since Start does not run on an inactive object.
            m_screenPlacement.ForceStart();
        }
        m_puzzleList.SetActiveRecursively(!isDisplayed);
        m_infoButton.SetActiveRecursively(!isDisplayed);
    }
    
    public virtual void CancelButtonClicked()
    {
        SetIsDisplayed(false);
    }
    
    public virtual void PurchaseButtonClicked()
    {
        SetIsDisplayed(false);
        var purchaseMgr = GameObject.FindWithTag("PuzzlePurchaseManager");
        if (null != purchaseMgr)
        {
            // The coroutine runs on the manager, so deactivating this dialog just above does not
            // stop it.
            var mgr = (PuzzlePurchaseManager) purchaseMgr.GetComponent(typeof(PuzzlePurchaseManager));
            mgr.StartCoroutine(mgr.StartPurchasing());
        }
    }
    
    public virtual void RestoreButtonClicked()
    {
        SetIsDisplayed(false);
        var purchaseMgr = GameObject.FindWithTag("PuzzlePurchaseManager");
        if (null != purchaseMgr)
        {
            var mgr = (PuzzlePurchaseManager) purchaseMgr.GetComponent(typeof(PuzzlePurchaseManager));
            mgr.RestoreCompletedTransactions();
        }
    }
    
    public virtual void Main()
    {
    }
}
