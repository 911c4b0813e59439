/*
 * Shows the translated msg after ritardo seconds when popped. When tokenControllo is set, it shows
 * only while that token is 0 and then sets the token to 1, so the message appears once.
 */
using UnityEngine;

public class popMessage : MonoBehaviour 
{
	public string msg = string.Empty;
	public string tokenControllo = string.Empty;
	public float ritardo;
	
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
				if(UDEA.GameKeys.Valuei(tokenControllo,"value") == 0)
				{
					UDEA.GameKeys.Seti(tokenControllo,1,"value");
					
					gC.gControl.ttx.showTextDelay(babel.trd(msg),ritardo);
				}
			}
			
		}
	}
}
