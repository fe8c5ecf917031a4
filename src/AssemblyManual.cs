using UnityEngine;

using System.Collections.Generic;


[System.Serializable]
public class ManualRequiredPart
{
	public Part RequiredPart;
}

[System.Serializable]
public class ManualRequiredMultiPart
{
	public MultiPart RequiredMultiPart;

}
[System.Serializable]
public class ManualPage
{
	public Texture2D 					Page;
	public List<ManualRequiredPart>		RequiredParts;
	public List<ManualRequiredMultiPart>	RequiredMultiParts;
	public bool							PutBack; // one time deactivation for parts which are ment to be not usable anymore
}

[System.Serializable]
public class ManualPaper
{
	public Texture2D Paper;
}
[System.Serializable]
public class ManualChapter
{

	public List<ManualPage> Pages;
	public List<ManualPaper> Papers;
	
	/// <summary>
	/// Index of the left page in the book spread
	/// </summary>
	private int m_LeftPageIndex 		= -1;
	/// <summary>
	/// All pages up to this one are finished.
	/// </summary>
	private int m_FinishedPageIndex 	= -1;
	/// <summary>
	/// So far reached max page index
	/// </summary>
	private int m_ReachedPageIndex 		= -1;

	public int leftPageIndex
	{
		get{return m_LeftPageIndex;}
	    set
		{
			m_LeftPageIndex = value;
			// Clamps to the last page; an empty list gives -1.
			m_LeftPageIndex = (Pages.Count-1 > m_LeftPageIndex) ? m_LeftPageIndex : Pages.Count-1; // -1 in case something went wrong
			// ensure the left page is always a non even page downwards
			if (m_LeftPageIndex % 2 == 0)
			{
				// Left pages are odd indices, so an even value steps down one, never below -1;
				// e.g. 4 becomes 3, 0 becomes -1.
				m_LeftPageIndex --;
				m_LeftPageIndex = (-1 < m_LeftPageIndex) ? m_LeftPageIndex : -1;
		}
}
	}	
	
	public int finishedPageIndex
	{
		get{return m_FinishedPageIndex;}
	    // No clamping here; callers keep finished and reached indices within Pages.
	    set{m_FinishedPageIndex = value;}
	}	
		
	public int reachedPageIndex
	{
		get{return m_ReachedPageIndex;}
	    set{m_ReachedPageIndex = value;}
	}
	
	public int nextAssemblyPageIndex {get;set;}
}

public class AssemblyManualContent : MonoBehaviour
{
	public List<ManualChapter> Chapters;
}
