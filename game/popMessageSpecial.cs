/*
 * Shows the translated msg after ritardo seconds when popped. With tokenControllo empty it always
 * shows. Otherwise, logica true needs the token's value to equal valoreControllo, and false needs
 * it to differ.
 */
using UnityEngine;

public class popMessageSpecial : MonoBehaviour 
{
	public string msg = string.Empty;
	public string tokenControllo = string.Empty;
	public float ritardo;
	public int valoreControllo;
	public bool logica;
	
	public void popped()
	{
		if(msg != string.Empty)
		{
			if(tokenControllo == string.Empty)
			{
				gC.gControl.ttx.showTextDelay(babel.trd(msg),ritardo);
			}
			else
			{
				if(logica)
				{
						if(UDEA.GameKeys.Valuei(tokenControllo,"value") == valoreControllo)
						{
							gC.gControl.ttx.showTextDelay(babel.trd(msg),ritardo);
						}
				}
				else
				{
						if(UDEA.GameKeys.Valuei(tokenControllo,"value") != valoreControllo)
						{
							gC.gControl.ttx.showTextDelay(babel.trd(msg),ritardo);
						}
				}
			}
			
		}
	}
}
