/*
 * Shows a disclaimer in the player's system language, types it out one character at a time with
 * talking sounds, then fades the panel away and hands control back to PanelMain. Awake picks the
 * text, saves it and clears the label. Start waits a frame, then either skips straight to OnDone
 * in debug mode or puts PanelMain in sleep mode and starts the typing coroutine. Typing ends in an
 * automatic delayed close, a click forces an immediate one, and both fades finish in OnDone.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Holoville.HOTween;

public class BitcoinDisclaimer : MonoBehaviour 
{
	public UIPanel panel;
	public UILabel label;
	/// <summary>
	/// True only while AnimateTextCR is typing; OnClick ignores clicks while it is set unless
	/// DebugMenuEditor is on.
	/// </summary>
	private bool _bAnimatingText = false;
	private string pText;

	/// <summary>
	/// Set only by an immediate close, so a click can still replace the delayed automatic fade, but
	/// no further Close runs after that.
	/// </summary>
	private bool _isClosing = false;

	private void Awake()
	{
		// In debug mode the label keeps its text and pText stays unset; Start skips the typing and
		// calls OnDone directly.
		if (GameVars.Instance.DebugMode)
		{
			return;
		}

		switch(Application.systemLanguage)
		{
		case SystemLanguage.Spanish:
			label.text = "NOTA: Esto es un juego.\n\n" +
				"\nLas bitcoins que ganas aqui no son reales.\n\n" +
				"\nPero ¿y esa intoxicante sensación de euforia cuando ganes tu primer billón virtual?\n\n" +
				"Muy real.\n\n" +
				"\n¡DISFRUTA!";
			break;
		case SystemLanguage.French:
			label.text = "REMARQUE\u00A0: ceci est un jeu.\n\n" +
				"\nLes bitcoins que vous minez ne sont pas réels.\n\n" +
				"\nMais qu'en est-il de l'euphorie qui vous prend lorsque vous générez votre premier billion virtuel\u00A0?\n\n" +
				"Elle, elle est bien réelle.\n\n" +
				"\nAMUSEZ-VOUS\u00A0BIEN\u00A0!";
			break;
		case SystemLanguage.Portuguese:
			label.text = "NOTA: Isto é um jogo.\n\n" +
				"\nAs bitcoins que explora aqui não são reais.\n\n" +
				"\nMas essa sensação embriagadora de euforia quando ganha o seu primeiro bilião virtual?\n\n" +
				"Muito real.\n\n" +
				"\nDESFRUTE!";
			break;
		case SystemLanguage.German:
			label.text = "HINWEIS: Das ist ein Spiel.\n\n" +
				"\nDie von dir erzeugten bitcoins sind nicht echt.\n\n" +
				"\nAber was ist mit dem unglaublichen Glücksgefühl, wenn du deine erste virtuelle Billion verdienst?\n\n" +
				"Extrem real.\n\n" +
				"\nVIEL VERGNÜGEN!";
			break;
		case SystemLanguage.Italian:
			label.text = "NOTA: Questo è un gioco.\n\n" +
				"\nI bitcoin che estrai qui non sono reali.\n\n" +
				"\nMa quel senso inebriante di euforia quando ottieni il tuo primo bilione virtuale?\n\n" +
				"Molto reale.\n\n" +
				"\nDivertiti!";
			break;
		default:
			label.text = "NOTE: This is a game.\n\n" +
				"\nThe bitcoins you mine here aren't real.\n\n" +
				"\nBut that intoxicating sense of euphoria when you make your first virtual billion?\n\n" +
				"Very real.\n\n" +
				"\nENJOY!";
			break;
		}

		// The text is captured before the label is cleared, so the coroutine can rebuild it
		// character by character.
		pText = label.processedText;
		label.text = string.Empty;

		panel.enabled = true;
	}

	private IEnumerator Start()
	{
		yield return new WaitForEndOfFrame();

		if (GameVars.Instance.DebugMode)
		{
			// NOTE: Pausing state of execution for a couple frames to make sure derived/dependant classes have had a chance to initialize themselves.
			yield return new WaitForEndOfFrame();
			yield return new WaitForEndOfFrame();

			OnDone();
			yield break;
		}

		PanelMain.Instance._isSleepMode = true;
		StartCoroutine(AnimateTextCR());
	}

	void OnClick()
	{
		if (_bAnimatingText && !GameVars.Instance.DebugMenuEditor)
		{
			return;
		}

		Close(true);
	}

	void Close(bool bNow)
	{
		if (_isClosing)
		{
			return;
		}

		if (bNow)
		{
			_isClosing = true;
		}

		// The automatic close holds the text for 3 seconds before the 0.5 second fade, and a click
		// fades at once; killing the panel's tweens first lets the new fade replace a pending one.
		float fDuration = 3;
		if (bNow)
		{
			fDuration = 0;
		}

		HOTween.Kill(panel);
		HOTween.To( panel, 0.5f, new TweenParms().Delay(fDuration).Prop("alpha", 0).Ease(EaseType.Linear).OnComplete(() => OnDone()) );
	}

	void OnDone()
	{
		PanelMain.Instance._isSleepMode = false;
		HOTween.Kill(panel);
		gameObject.SetActive(false);
		PanelMain.Instance.OnBitcoinWarningDone();
	}
	
	IEnumerator AnimateTextCR()
	{
		float timeSinceLastPlay = Time.time;
		SoundName snd = SoundName.talkingSounds_4;

		if (PanelMain.Instance._isFirstPlay)
		{
			yield return new WaitForSeconds(0.1f);

			_bAnimatingText = true;

			foreach (char ch in pText)
			{
				label.text += ch;
			
				// Adds one character every sixtieth of a second.
				yield return new WaitForSeconds(0.016666668f);

				// The sound plays at most once per 0.12 seconds of schedule. After a line break
				// the pause is 0.2 seconds, and the schedule restarts 0.1 seconds later, so typing
				// resumes quietly for a moment.
				if (Time.time > timeSinceLastPlay)
				{
					timeSinceLastPlay = timeSinceLastPlay + 0.12f;
					SoundManager.PlaySound(snd, 0.5f);
				}

				if (ch == '\n')
				{
					yield return new WaitForSeconds(0.2f);
					timeSinceLastPlay = Time.time + 0.1f;
				}

				// If the flag is cleared during typing, the full text is shown at once.
				if (!_bAnimatingText)
				{
					label.text = pText;
					break;
				}
			}

			_bAnimatingText = false;
		}
		else
		{
			label.text = pText;
		}

		Close(false);
	}
}
