/*
 * After a level loads, shows the translated msg after ritardo seconds. It shows always when
 * tokenControllo is empty, and otherwise only when that token's value equals valoreControllo.
 */
using UnityEngine;

public class onLoadMessageSpecial : MonoBehaviour 
{
	public string msg = string.Empty;
	public string tokenControllo = string.Empty;
	public float ritardo;
	public int valoreControllo;
	
	void OnLevelWasLoaded()
	{
		if(msg != string.Empty)
		{
			if(tokenControllo == string.Empty)
			{
				gC.gControl.ttx.showTextDelay(babel.trd(msg),ritardo);
			}
			else
			{
						if(UDEA.GameKeys.Valuei(tokenControllo,"value") == valoreControllo)
						{
							gC.gControl.ttx.showTextDelay(babel.trd(msg),ritardo);
						}
			}
			
		}
	}
}
