/*
 * Holds a from/to pair of ente references; either constructor, or Create with its optional nulls,
 * fills both.
 */
using UnityEngine;

public class hhelp
{
	private ente _from;
	private ente _to;
	
	public hhelp(){
		_from = null;
		_to = null;
	}
	
	public hhelp(ente from,ente to)
	{
		_from = from;
		_to = to;
	}
	
	public ente From
	{
		get{return _from;}
		set{_from = value;}
	}
	
	public ente To
	{
		get{return _to;}
		set{_to=value;}
	}
	
	public static hhelp Create(ente from = null,ente to = null)
	{
		return new hhelp(){From=from,To=to};
	}
}
