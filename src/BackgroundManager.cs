/*
 * Keeps a list of backgrounds matched by object name. Registering adds a background only when no
 * entry has the same name, unregistering removes it when a same-named entry exists, and lookup
 * returns the first name match or null.
 */
using System.Collections.Generic;
using UnityEngine;

public class BackgroundManager 
{
	private List<BackgroundBase> m_Backgrounds = new List<BackgroundBase>();
	
	public List<BackgroundBase> backgrounds { get { return m_Backgrounds; } }

	public BackgroundManager() {}
		
	public bool RegisterBackground( BackgroundBase background )
	{
		bool bCanAdd = false;
		
		if( null == m_Backgrounds.Find( b => b.name == background.name ) )
		{
			m_Backgrounds.Add( background );
			bCanAdd = true;
		}
		
		return bCanAdd;
	}
	
	public bool UnregisterBackground( BackgroundBase background )
	{
		bool bDone = false;
		
		if( null != m_Backgrounds.Find( b => b.name == background.name ) )
		{
			m_Backgrounds.Remove( background );
			bDone = true;
		}
		
		return bDone;
	}
	
	public BackgroundBase FindBackground( string name )
	{
		return m_Backgrounds.Find( b => b.name == name );
	}
}
