/*
 * Fills an informational mail panel. It resets the scroll position and takes the info and title
 * strings from the mail's quoted text. It then shows either the compensation list, when the mail
 * path is "9527", or the new-function view initialised with the path. The four IPanelUIBase hooks
 * do nothing.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using XLua;
using System;

[Hotfix(HotfixFlag.Stateless)]
public class InformMailMgr : MonoBehaviour, IPanelUIBase
{
    [SerializeField]
    private Text m_TitleText;
    [SerializeField]
    private Text m_InfoText;
    [SerializeField]
    private NewFunctionCtr m_NewFunction;
    [SerializeField]
    private CompensateMgr m_Compensate;

    private ScrollRect m_ScrollRect;

    private void Awake()
    {
        m_ScrollRect = GetComponent<ScrollRect>();

    }

    public void Init(MailBean mailBean)
    {
        if (m_ScrollRect!=null)
        {
            // Tweens the content to local y 0 over 0.1 seconds each time a mail is opened.
            m_ScrollRect.content.DOLocalMoveY(0, 0.1f);
        }
        // Splitting on double quotes puts quoted values at odd indices, e.g. "Hi","Sale" gives
        // ["", Hi, ",", Sale, ""]: index 1 is the info text, index 3 the title. With fewer than 4
        // pieces the texts keep their previous values.
        string[] datas = mailBean.text.Split('"');
        if (datas.Length >= 4)
        {
            // Turns a literal backslash-n sequence into a real line break.
            m_InfoText.text = datas[1].Replace("\\n", "\n");

            m_TitleText.text = datas[3].Replace("\\n", "\n");
        }
        if (mailBean.path.Equals("9527"))
        {
            m_NewFunction.gameObject.SetActive(false);
            m_Compensate.gameObject.SetActive(true);
            m_Compensate.Init(mailBean);
        }
        else
        {
            m_Compensate.gameObject.SetActive(false);
            m_NewFunction.gameObject.SetActive(true);
            m_NewFunction.Init(mailBean.path);
        }
    }

    public void SkipHide()
    {

    }

    public void SkipShow()
    {

    }

    public void BackHide()
    {

    }

    public void BackShow()
    {

    }
}
