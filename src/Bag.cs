/*
 * Manages one bag of loose parts for a model: Init reparents the bag under caseRoot and matches
 * each child dummy transform by name to a part in the model hierarchy. Parts whose group is
 * already assembled go into assembledParts; the others are paired with a visual copy placed on the
 * dummy. UpdateShownParts later moves newly assembled parts out of the pending list and destroys
 * their copies. The cover renderer gets its own material instance, which is faded by a coroutine
 * or tinted green. The bag can also own a work group that is created and destroyed on request.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[Serializable]
public class Bag : MonoBehaviour
{
	public GameObject m_InitialPartDummy;
	public Texture2D m_CoverImage;
	public float m_Scale;

	public int chapterIndex {
		get { return m_ChapterIndex; }
	}

	public int m_ChapterIndex;
	public LocalizedText m_BagNameTextID;
	public GameObject[] m_HiddenParts;

	[HideInInspector]
	public bool m_OpenBag = false;
	public Group workGroupStore { get; private set; }
	public Part initialPart {
		get {
			return m_InitialPart;
		}
		private set {
			m_InitialPart = value;
		}
	}
	public List<PartPair> parts {
		get { return m_Parts; }
	}
	public List<Part> assembledParts {
		get { return m_AssembledParts; }
	}

	private List<PartPair> m_Parts;
	private List<Part> m_AssembledParts;
	private Model m_Model;
	/// <summary>
	/// Found in the model hierarchy by the name of m_InitialPartDummy, so the dummy only provides a
	/// name.
	/// </summary>
	private Part m_InitialPart;
	private Renderer m_Cover;

	private Material m_CoverMaterial;
	private Transform m_Transform;
	private Transform m_OriginalParent;
	private static readonly Color finishedBagColor = new Color(0, 0.5f, 0, 1);
	/// <summary>
	/// Replaced by the cover material's own color the first time coverMaterial copies the material.
	/// </summary>
	private Color m_OriginalColor = Color.white;

	public bool assembled {
		// True once nothing is pending, at least one part was assembled, and the assembled count
		// does not exceed the part count of the first assembled part's group; e.g. 3 assembled
		// parts in a 5-part group gives true.
		get {
			return m_Parts.Count == 0 && m_AssembledParts.Count > 0 &&
			!(m_AssembledParts.Count > m_AssembledParts[0].Group.parts.Count);
		}
	}

	/// <summary>
	/// A bag with pending parts and nothing assembled yet; an empty bag is not virgin.
	/// </summary>
	public bool virgin {
		get { return m_Parts.Count > 0 && m_AssembledParts.Count == 0; }
	}

	public Transform caseRoot { get; set; }

	public Vector3 caseOriginalPos { get; set; }

	public Vector3 plateOriginalPos { get; set; }
	public bool fadeInProgress { get; set; }

	public Renderer cover {
		get { return m_Cover; }
		set { m_Cover = value; }
	}

	private Model model {
		get { return m_Model; }
		set { m_Model = value; }
	}

	private Material coverMaterial {
		// Copies the shared material once and assigns the copy back to the cover, so later color
		// changes affect only this bag; this yields null while cover is null.
		get {
			if (m_CoverMaterial == null && cover != null) {
				m_CoverMaterial = TelrotroUtils.InstantiateMaterial(cover.sharedMaterial);
				m_OriginalColor = m_CoverMaterial.color;
				cover.sharedMaterial = m_CoverMaterial;
			}

			return m_CoverMaterial;
		}
	}

	#region engine

	void Awake()
	{
		initialPart = null;
		m_Transform = transform;
		m_OriginalParent = m_Transform.parent;
		// Offset from the parent, which must exist here, taken before Init moves the bag under
		// caseRoot.
		plateOriginalPos = m_Transform.position - m_Transform.parent.position;
		m_Model = gameObject.GetFirstComponentUpward<Model>();
	}

	void Start()
	{
	}
	
	void OnDestroy()
	{
		DestroyParts();
		DestroyMaterial();
		DestroyWorkGroup();
	}

	#endregion

	#region init

	/// <summary>
	/// Each child of the bag is a dummy whose name must match a part under the model root;
	/// unmatched children are skipped.
	/// </summary>
	void InitDummyParts()
	{
		m_Parts = new List<PartPair>();
		m_AssembledParts = new List<Part>();

		Transform initialPartTransform = (m_InitialPartDummy != null
			? m_Model.RootObject.transform.FindChildByName(m_InitialPartDummy.name)
			: null);

		initialPart = (initialPartTransform != null ? initialPartTransform.GetComponent<Part>() : null);

		for (int i = 0; i < m_Transform.childCount; i++) {
			Transform child = m_Transform.GetChild(i);
			string partName = child.name;

			InstantiatePart(child, partName);
		}
	}

	void InstantiatePart(Transform dummyPart, string partName)
	{
		Transform originalPartTransform = m_Model.RootObject.transform.FindChildByName(partName);
		Part originalPart = (originalPartTransform ? originalPartTransform.GetComponent<Part>() : null);

		if (originalPartTransform == null || originalPart == null) {
			return;
		}
		//set the backwards link
		originalPart.Bag = this;

		// Parts of an assembled group get no visual copy and never enter the pending list.
		if (originalPart.Group != null && originalPart.Group.assembled) {
			// already assembled parts shouldn't appear in bags
			m_AssembledParts.Add(originalPart);
			return;
		}

		Part visualPart = null;

		// Hidden dummies still get a pair, but with a null visual part.
		if (!HasToBeHidden(dummyPart)) {
			// first instantiate visual part
			visualPart = Instantiate(originalPart, dummyPart.position, dummyPart.rotation) as Part;
			// destroy waste stuff

			TelrotroUtils.DestroyOtherPartsInHierarchy(visualPart);
			visualPart.transform.parent = dummyPart;
			// Resets the local pose after parenting, so the copy sits exactly on its dummy.
			TelrotroUtils.SetIdentityLocalTransform(visualPart.gameObject);
			visualPart.Show(E_ShowStyle.Normal, setMaterials: false, force: true);
		}

		// add the pair to the available parts
		AddPartPair(originalPart, visualPart);
	}

	bool HasToBeHidden(Transform dummyPart)
	{
		for (int i = 0; i < m_HiddenParts.Length; i++) {
			// Null entries in m_HiddenParts are skipped rather than matched.
			bool isHidden = m_HiddenParts[i] && m_HiddenParts[i] == dummyPart.gameObject;
			if (isHidden) {
				return true;
			}
		}

		return false;
	}

	void AddPartPair(Part originalPart, Part visualPart)
	{
		PartPair pair = new PartPair(originalPart, visualPart);
		m_Parts.AddUnique(pair);
	}

	void InitTransform()
	{
		m_Transform.parent = caseRoot;
	}

	#endregion

	#region deinit

	void DeinitTransform()
	{
		m_Transform.parent = m_OriginalParent;
	}

	#endregion

	#region destruction

	/// <summary>
	/// Only the visual copies are destroyed; the original parts belong to the model and are left
	/// alone.
	/// </summary>
	void DestroyParts()
	{
		if (m_Parts != null) {
			for (int i = 0; i < m_Parts.Count; i++) {
				if (m_Parts[i].m_VisualPart != null) {
					Destroy(m_Parts[i].m_VisualPart.gameObject);
				}
			}
			m_Parts.Clear();
			// Nulling the lists makes a repeat call a no-op and tells UpdateShownParts there is
			// nothing to scan.
			m_Parts = null;
		}

		if (m_AssembledParts != null) {
			m_AssembledParts.Clear();
			m_AssembledParts = null;
		}
	}

	#endregion

	#region interface

	public void Init()
	{
		// Clearing first keeps a repeated Init from leaving earlier copies on the dummies.
		DestroyParts();
		InitTransform();
		InitDummyParts();
		// A virgin bag starts with an opaque cover; any other bag starts with the cover hidden and
		// transparent.
		ResetFade(!virgin);
	}

	public void Deinit()
	{
		DeinitTransform();
	}

	/// <summary>
	/// Create a new work group.
	/// </summary>
	public void CreateWorkGroup()
	{
		// The name is the work group base name followed by the bag name in brackets; the group is
		// placed at the model root on the layer of the same name.
		workGroupStore = new Group(Model.nameWorkGroup + " [" + name + "]", true);
		workGroupStore.position = m_Model.RootObject.transform.position;
		workGroupStore.gameObject.layer = LayerMask.NameToLayer(Model.nameWorkGroup);
	}

	/// <summary>
	/// Destroy the current work group.
	/// </summary>
	public void DestroyWorkGroup()
	{
		if (workGroupStore != null) {
			workGroupStore.Destroy(false);
			workGroupStore = null;
		}
	}

	void DestroyMaterial()
	{
		if (m_CoverMaterial != null) {
			Destroy(m_CoverMaterial);
			m_CoverMaterial = null;
		}
	}

	void ResetFade(bool transparent = false)
	{
		Color resetColor = m_OriginalColor;
		resetColor.a = (transparent ? 0 : 1);
		// Alpha becomes 0 or 1, and the renderer is disabled when transparent.
		coverMaterial.color = resetColor;
		fadeInProgress = false;
		cover.enabled = !transparent;
	}

	public Coroutine FadeCover(bool fadeOut)
	{
		// Returns null without a cover, so callers can still yield on the result.
		if (cover == null) {
			return null;
		}

		return StartCoroutine(_FadeCover(fadeOut));
	}

	IEnumerator _FadeCover(bool fadeOut)
	{
		float target = (fadeOut ? 0 : 1);
		// Fading out runs at 2 per second, taking 0.5 s from 1 to 0; fading in runs at 1 per
		// second and takes 1 s.
		float step = (fadeOut ? -2 : 1);
		bool done = false;
		fadeInProgress = true;

		if (fadeOut) {
			ShowParts(true);
		} else {
			cover.enabled = true;
		}

		// An assembled bag drops straight to full transparency with no delay.
		if (assembled) {
			Color resetColor = m_OriginalColor;
			resetColor.a = 0;
			coverMaterial.color = resetColor;
			cover.sharedMaterial = coverMaterial;
			fadeInProgress = false;
			yield break;
		}
		
		yield return new WaitForSeconds(fadeOut ? 0.2f : 0.4f);

		while (!done) {
			Color current = coverMaterial.color;
			float alpha = current.a;
			alpha += step * Time.deltaTime;

			// Overshoot is clamped to the target so the Approximately check ends the loop; e.g.
			// alpha 0.05 minus 2 × 0.033 gives -0.016, clamped to 0.
			if (fadeOut && alpha < target || !fadeOut && alpha > target) {
				alpha = target;
			}

			// Checked again every frame, since assembled can change during the wait; multiplying
			// scales the green with alpha, e.g. 0.5 gives (0, 0.25, 0).
			if (!fadeOut && assembled) {
				current = finishedBagColor * alpha;
			}

			current.a = alpha;
			coverMaterial.color = current;
			cover.sharedMaterial = coverMaterial;

			if (Mathf.Approximately(alpha, target)) {
				done = true;
			}

			yield return	new WaitForEndOfFrame();
		}

		if (!fadeOut) {
			ShowParts(false);
		} else {
			cover.enabled = false;
		}
		
		fadeInProgress = false;
	}

	public void ShowParts(bool show)
	{
	}

	/// <summary>
	/// Find the parts that have been assembled in the outside world.
	/// </summary>
	public void UpdateShownParts()
	{
		if (m_Parts == null) {
			return;
		}

		for (int i = 0; i < m_Parts.Count; i++) {
			if (m_Parts[i].m_OriginalPart.Group != null && m_Parts[i].m_OriginalPart.Group.assembled) {
				m_AssembledParts.Add(m_Parts[i].m_OriginalPart);
				Part visualPart = m_Parts[i].m_VisualPart;
				// i is decremented after each removal so the element shifted into slot i is not
				// skipped.
				m_Parts.RemoveAt(i);
				if (visualPart != null) {
					// Destroyed immediately so the copy is gone before the fade reset that
					// follows.
					DestroyImmediate(visualPart.gameObject);
				}
				i--;
			}
		}

		if (assembled) {
			ShowDoneSign(true);
		}
		ResetFade(!virgin);
	}

	void ShowDoneSign(bool show)
	{
		// Tints the cover green when shown, or restores the color captured when the material was
		// copied.
		coverMaterial.color = show ? finishedBagColor : m_OriginalColor;
		cover.sharedMaterial = coverMaterial;
	}
	#endregion

	#region Helpers

	/// <summary>
	/// Pairs a part in the model with its copy shown in the bag; the copy is null for hidden
	/// dummies.
	/// </summary>
	public struct PartPair
	{
		public Part m_OriginalPart;
		public Part m_VisualPart;
		
		public PartPair(Part originalPart, Part visualPart)
		{
			m_OriginalPart = originalPart;
			m_VisualPart = visualPart;
		}
	}

	#endregion
}
