using System;
using System.Collections.Generic;
using LitJson;
using UnityEngine;

/// <summary>
/// The loaded model kit: the root of a kit's prefab (built in, from the resources or from a
/// bundle). It owns every part and the groups they are in: the work group of the parts joined so
/// far and the pieces waiting in the inventory. It also owns the box with its bags, the manual's
/// content, the cross-sections, the animation set-ups and the stickers. StartAssembly builds the
/// assembly state and StopAssembly tears it down; Load_Json and Save_Json restore and store it in
/// the model's save slots. Its listeners hear of every change through the public delegates.
/// </summary>
public class Model : ProductBase
{
	/// <summary>
	/// The name of the work group and of the layer its parts are drawn on.
	/// </summary>
	public static string nameWorkGroup = "WorkGroup";

	#region Kit data
	public ModelInfo AssetBundleInfo;

	/// <summary>
	/// The node holding the model's parts (and the model's Animator). The model's own object when
	/// not set.
	/// </summary>
	public GameObject RootObject;

	/// <summary>
	/// The node holding the bags, shown in the box while it is open.
	/// </summary>
	public GameObject boxContentRoot;

	/// <summary>
	/// The kit box, kept inactive in the prefab; a model without one is assembled on its own.
	/// </summary>
	public Box Box;

	public AssemblyManualContent ManualContent;

	public List<Part> AllParts = new List<Part>();

	public Transform CameraDefault;
	public float CameraMinDistance = 1.0f;

	public Material GhostMaterial;

	/// <summary>
	/// The shader the dragged copies are drawn with.
	/// </summary>
	public Shader DragShader;

	public AudioClip SnapSound;
	public AudioClip UnSnapSound;
	public AudioClip RotateSound;
	public AudioClip TapSound;

	/// <summary>
	/// A shadow plane of the model's own, used once the listed parts are on the work group.
	/// </summary>
	public GameObject ShadowPlane;
	public List<Part> ShadowReqParts = new List<Part>();

	public bool hasSkybox = false;

	public E_AxisOfSymmetry AxisOfSymmetry = E_AxisOfSymmetry.None;

	[SerializeField]
	private string m_BackgroundTextureName;
	#endregion

	#region Delegates
	public delegate void WorkGroupChangedDelegate(Group workGroup, Group addedGroup, E_ChangeWG_Reason reason);
	public WorkGroupChangedDelegate WorkGroupChanged;

	public delegate void WorkGroupReturnDelegate(Group newGroup);
	public WorkGroupReturnDelegate WorkGroupReturn;

	public delegate void PartTappedDelegate(Part part, SubPart subPart, int materialIndex);
	public PartTappedDelegate PartTapped;

	public delegate void PaintPartDelegate(Part part, SubPart subPart, int materialIndex, Material paintedMaterial, MaterialGroup materialGroup, ref Paint paint);
	public PaintPartDelegate PaintPart;

	public delegate void TapPointPlacedDelegate(TapPart tapPart, TapPart.TapPoint tapPoint);
	public TapPointPlacedDelegate TapPointPlaced;

	public delegate void AnimParamChangedDelegate(AnimParam param, bool requiredStateChanged);
	public AnimParamChangedDelegate AnimParamChanged;

	public delegate void CrossSectionChangedDelegate(CrossSection activeCrossSection);
	public CrossSectionChangedDelegate CrossSectionChanged;

	public delegate void AnimPlayDelegate(Part part, bool play);
	public AnimPlayDelegate AnimPlay;

	public delegate void ShowHintDelegate(bool show, Part part);
	public ShowHintDelegate ShowHint;

	public delegate void StickerDelegate(StickerRecord sticker);
	public StickerDelegate ApplySticker;
	public StickerDelegate ModifySticker;
	public StickerDelegate DeleteSticker;
	#endregion

	#region State
	public override ProductInfo ProductInfo { get { return AssetBundleInfo; } }

	/// <summary>
	/// The parts joined so far; null while the model is not being assembled.
	/// </summary>
	public Group WorkGroup { get; private set; }

	/// <summary>
	/// The pieces waiting in the inventory: one group a part, and the assemblies put back.
	/// </summary>
	public List<Group> PartGroups { get { return m_PartGroups; } }

	public List<TapPart> TapParts { get { return m_TapParts; } }

	public List<AnimParamSetup> AnimParams { get { return m_AnimParams; } }

	public List<StickerRecord> Stickers { get { return m_Stickers; } }

	public CrossSectionManager CrossSectionMgr { get; private set; }

	public bool hasBox { get { return Box != null; } }

	/// <summary>
	/// Every part of the kit is on the work group.
	/// </summary>
	public bool completed
	{
		get
		{
			if (WorkGroup == null || WorkGroup.empty)
			{
				return false;
			}

			for (int i = 0; i < AllParts.Count; ++i)
			{
				if (AllParts[i] != null && !WorkGroup.Contains(AllParts[i]))
				{
					return false;
				}
			}

			return true;
		}
	}

	/// <summary>
	/// The model was finished at least once in this save.
	/// </summary>
	public bool WasBuiltEver { get; set; }

	/// <summary>
	/// A celebration screen is due; it stays set until the celebration is shown.
	/// </summary>
	public bool celebrationShouldBeOpened { get; set; }

	/// <summary>
	/// A celebration screen is the top screen.
	/// </summary>
	public bool celebrationOpen
	{
		get
		{
			GuiView top = GuiFrontendTelrotro.TopScreen();
			return top != null && top.name.StartsWith(celebrationViewPrefix);
		}
	}

	/// <summary>
	/// On the PersistentInfo.timeSinceFirstRun clock.
	/// </summary>
	public float BuildStartedTime { get; set; }

	/// <summary>
	/// Whole seconds since the build was started.
	/// </summary>
	public int TimeSinceBuildStarted
	{
		get { return (int)(PersistentInfo.Instance.timeSinceFirstRun - BuildStartedTime); }
	}

	public string BackgroundTextureName { get { return m_BackgroundTextureName; } }

	public string CurrentBackgroundTextureName { get; set; }

	/// <summary>
	/// The box around the whole kit as it stands assembled.
	/// </summary>
	public Bounds bounds
	{
		get
		{
			Bounds result = new Bounds(transform.position, Vector3.zero);
			bool first = true;

			for (int i = 0; i < AllParts.Count; ++i)
			{
				if (AllParts[i] == null || AllParts[i].renderer == null)
					continue;

				if (first)
				{
					result = AllParts[i].renderer.bounds;
					first = false;
				}
				else
				{
					TelrotroUtils.ExtendBounds(ref result, AllParts[i].renderer.bounds);
				}
			}

			return result;
		}
	}
	#endregion

	private const string celebrationViewPrefix = "Screen_Celebration";

	private List<Group> m_PartGroups = new List<Group>();
	private List<TapPart> m_TapParts = new List<TapPart>();
	private List<AnimParamSetup> m_AnimParams = new List<AnimParamSetup>();
	private List<StickerRecord> m_Stickers = new List<StickerRecord>();

	private MultiMaterials m_MultiMaterials;
	private Dictionary<GroupOfMaterials, MultiMaterialOwner> m_MultiMaterialOwners;
	private List<MultiMaterialPaintRecord> m_MultiMaterialRecords;

	#region Nested types
	/// <summary>
	/// One sticker on the model: where its projector stands, the camera view it was placed from,
	/// and how it is printed.
	/// </summary>
	public class StickerRecord
	{
		public struct ProjectorData
		{
			public Vector3 Position;
			public Quaternion Rotation;
			public float Size;
		}

		public struct CameraData
		{
			public float Distance;
			public E_CameraAlign Align;
		}

		public Paint Paint;
		public ProjectorData Projector;
		public CameraData Camera;
		public bool PassThrough;
		public bool Twins;
		public bool Mirror;
	}

	/// <summary>
	/// The materials of one group of the model's MultiMaterials, painted together.
	/// </summary>
	public class MultiMaterialOwner
	{
		public Material m_Original;
		public List<MultiMaterialPaintRecord> m_Records = new List<MultiMaterialPaintRecord>();
	}

	/// <summary>
	/// The material instance a part (or sub-part) slot got for a material of a multi-material
	/// group.
	/// </summary>
	public class MultiMaterialPaintRecord
	{
		public Part m_Part;
		public SubPart m_SubPart;
		public int m_MaterialIndex;
		public MultiMaterialOwner m_Owner;
		public Material m_Instance;
	}

	/// <summary>
	/// The save of one job: which parts are where, the paint, the stickers and the tap points, the
	/// manual's progress.
	/// </summary>
	public class Save_Model
	{
		public List<string> m_WorkGroup = new List<string>();
		public List<Save_Group> m_Groups = new List<Save_Group>();
		public List<Save_Group> m_Bags = new List<Save_Group>();
		public string m_CurrentBag;
		public List<Save_Paint> m_Paints = new List<Save_Paint>();
		public List<Save_Sticker> m_Stickers = new List<Save_Sticker>();
		public List<TapPart.Save_TapPart> m_TapParts = new List<TapPart.Save_TapPart>();
		public List<Save_Chapter> m_Chapters = new List<Save_Chapter>();
		public bool m_WasBuiltEver;
		public double m_BuildStartedTime;
		public string m_BackgroundTextureName;
	}

	public class Save_Group
	{
		public string m_Name;
		public List<string> m_Parts = new List<string>();
	}

	public class Save_Paint
	{
		public string m_Part;
		public int m_SubPart;
		public int m_MaterialIndex;
		public string m_Paint;
	}

	public class Save_Sticker
	{
		public string m_Paint;
		public double[] m_Position;
		public double[] m_Rotation;
		public double m_Size;
		public double m_Distance;
		public int m_Align;
		public bool m_PassThrough;
		public bool m_Twins;
		public bool m_Mirror;
	}

	public class Save_Chapter
	{
		public int m_FinishedPageIndex;
		public int m_ReachedPageIndex;
		public int m_NextAssemblyPageIndex;
	}
	#endregion

	#region MonoBehaviour
	void Awake()
	{
		if (RootObject == null)
		{
			RootObject = gameObject;
		}

		if (ManualContent == null)
		{
			ManualContent = GetComponentInChildren<AssemblyManualContent>(true);
		}

		CrossSectionMgr = GetComponentInChildren<CrossSectionManager>(true);
		m_TapParts = new List<TapPart>(GetComponentsInChildren<TapPart>(true));

		CurrentBackgroundTextureName = m_BackgroundTextureName;

		// The box wakes only when it is first shown, so it learns its model before that.
		if (Box != null)
		{
			Box.model = this;
		}
	}

	void Update()
	{
		// A due celebration has arrived once a celebration screen is up.
		if (celebrationShouldBeOpened && celebrationOpen)
		{
			celebrationShouldBeOpened = false;
		}
	}

	void OnDestroy()
	{
		UnsubscribePlayer();
	}
	#endregion

	#region Assembly
	/// <summary>
	/// Every part goes to a piece of its own in the inventory, the stickers go, the bags are filled and get their
	/// stored work groups, and the tap points are made available again.
	/// </summary>
	public void StartAssembly()
	{
		celebrationShouldBeOpened = false;

		WorkGroup = CreateGroup(nameWorkGroup, true);
		WorkGroup.gameObject.layer = LayerMask.NameToLayer(nameWorkGroup);

		m_PartGroups = new List<Group>();

		for (int i = 0; i < AllParts.Count; ++i)
		{
			Part part = AllParts[i];
			if (part == null)
				continue;

			part.ResetPart();

			Group group = CreateGroup(part.name, false);
			group.AddPart(part);
			m_PartGroups.Add(group);
		}
		ResetStickers();

		for (int i = 0; i < m_TapParts.Count; ++i)
		{
			m_TapParts[i].Reset();
		}

		if (hasBox)
		{
			Box.Init(boxContentRoot.transform);
			Box.CreateWorkGroups();
		}

		UnsubscribePlayer();
		if (Player.Instance != null)
		{
			Player.Instance.DragBegins += OnDragBegins;
			Player.Instance.DragEnds += OnDragEnds;
		}
	}

	public void StopAssembly()
	{
		UnsubscribePlayer();

		if (hasBox && Box.bags != null)
		{
			Box.DestroyWorkGroups();
			Box.Deinit();
		}

		for (int i = 0; i < m_PartGroups.Count; ++i)
		{
			m_PartGroups[i].Destroy(false);
		}
		m_PartGroups.Clear();

		if (WorkGroup != null)
		{
			WorkGroup.Destroy(false);
			WorkGroup = null;
		}
	}

	/// <summary>
	/// Joins the group's parts to the work group. A joined inventory piece is used up; a stored
	/// work group keeps its object and is emptied by its owner. The listeners hear the reason,
	/// then, for a group the player dropped, that parts were added (the manual checks its page),
	/// and for every new addition that something was added to the work group (the tap parts
	/// place their points).
	/// </summary>
	public void AddToWorkGroup(Group group, E_ChangeWG_Reason reason)
	{
		if (group == null || WorkGroup == null || group == WorkGroup)
			return;

		int layer = LayerMask.NameToLayer(nameWorkGroup);
		for (int i = 0; i < group.parts.Count; ++i)
		{
			group.parts[i].SetLayer(layer, true);
			group.parts[i].Show(WorkGroup.showStyle);
		}

		WorkGroup.AddGroup(group);

		if (m_PartGroups.Remove(group) && !group.isWorkGroup)
		{
			group.Destroy(false);
		}

		if (hasBox && Box.bags != null)
		{
			Box.UpdateShownParts();
		}

		RaiseWorkGroupChanged(group, reason);

		if (reason == E_ChangeWG_Reason.Drag)
		{
			RaiseWorkGroupChanged(group, E_ChangeWG_Reason.AddPart);
		}

		if (reason == E_ChangeWG_Reason.Drag
			|| reason == E_ChangeWG_Reason.AssembleAll
			|| reason == E_ChangeWG_Reason.AssemblePage)
		{
			RaiseWorkGroupChanged(group, E_ChangeWG_Reason.AddedToWorkGroup);
		}
	}

	/// <summary>
	/// Forgets the parts of the work group; whoever took them keeps them.
	/// </summary>
	public void CleanWorkGroup()
	{
		if (WorkGroup == null)
			return;

		WorkGroup.RemoveAllParts();

		RaiseWorkGroupChanged(null, E_ChangeWG_Reason.Clean);
	}

	/// <summary>
	/// The whole work group goes back to the inventory as one piece.
	/// </summary>
	public void PutWorkGroupBackToInventory()
	{
		if (WorkGroup == null || WorkGroup.empty)
			return;
		// The bag's first part alone stays: after the tutorial the inventory does not list it.
		if (hasBox && Box.currentBag != null && WorkGroup.single && WorkGroup.basePart == Box.currentBag.initialPart
			&& (Tutorial.Instance == null || Tutorial.Instance.finished))
			return;

		Group newGroup = CreateGroup(WorkGroup.basePart.name, false);
		newGroup.AddGroup(WorkGroup);
		newGroup.Show(E_ShowStyle.Hide);
		m_PartGroups.Add(newGroup);

		WorkGroup.RemoveAllParts();

		if (WorkGroupReturn != null)
		{
			WorkGroupReturn(newGroup);
		}

		RaiseWorkGroupChanged(null, E_ChangeWG_Reason.Clean);
	}

	/// <summary>
	/// Joins what is left of the current bag (of the whole kit without a box), or with pageOnly
	/// the pieces the manual's current page asks for, in one go.
	/// </summary>
	public void AssembleAll(bool pageOnly)
	{
		if (WorkGroup == null)
			return;

		Bag bag = hasBox ? Box.currentBag : null;
		Manual manual = Game.Instance != null ? Game.Instance.AssemblyManual : null;

		Group assembled = CreateGroup("Assembled", false);
		List<Group> taken = new List<Group>();

		for (int i = 0; i < m_PartGroups.Count; ++i)
		{
			Group group = m_PartGroups[i];
			if (group.empty)
				continue;

			bool take;
			if (pageOnly)
			{
				take = manual != null
					&& (TelrotroUtils.CheckGroupForRequiredPart(manual.pageRequiredParts, group)
						|| TelrotroUtils.CheckGroupForRequiredMultiPart(manual.pageRequiredMultiParts, group));
			}
			else
			{
				take = bag == null || group.basePart.Bag == bag;
			}

			if (take)
			{
				assembled.AddGroup(group);
				taken.Add(group);
			}
		}

		for (int i = 0; i < taken.Count; ++i)
		{
			m_PartGroups.Remove(taken[i]);
			taken[i].Destroy(false);
		}

		m_PartGroups.Add(assembled);

		AddToWorkGroup(assembled, pageOnly ? E_ChangeWG_Reason.AssemblePage : E_ChangeWG_Reason.AssembleAll);
	}

	/// <summary>
	/// Puts the bag's first part on the empty work group, before any page of the manual is done.
	/// During the tutorial the player drags it there himself.
	/// </summary>
	public void TakeOutInitialPart(Bag bag)
	{
		if (bag == null || bag.initialPart == null || WorkGroup == null || !WorkGroup.empty)
			return;

		if (Tutorial.Instance != null && Tutorial.Instance.inProgress)
			return;

		Group group = bag.initialPart.Group;
		if (group == null || group.assembled)
			return;

		AddToWorkGroup(group, E_ChangeWG_Reason.AddPart);
	}

	/// <summary>
	/// Percentage of the kit's parts that are joined (on the work group or in a bag's stored one).
	/// </summary>
	public float GetProgress()
	{
		int count = 0;
		int assembled = 0;

		for (int i = 0; i < AllParts.Count; ++i)
		{
			if (AllParts[i] == null)
				continue;

			count++;
			if (AllParts[i].Group != null && AllParts[i].Group.assembled)
			{
				assembled++;
			}
		}

		return count > 0 ? assembled * 100.0f / count : 0.0f;
	}

	public void ShowHierarchy(bool show)
	{
		for (int i = 0; i < AllParts.Count; ++i)
		{
			if (AllParts[i] != null)
				AllParts[i].Show(show ? E_ShowStyle.Normal : E_ShowStyle.Hide);
		}
	}

	/// <summary>
	/// The light-map sets of the model go back to their own light maps, or, when not to the fresh
	/// state, keep the animation light map they show.
	/// </summary>
	public void ResetLightMaps(bool toFreshState)
	{
		LightMapSet[] sets = RootObject.GetComponentsInChildren<LightMapSet>(true);
		for (int i = 0; i < sets.Length; ++i)
		{
			if (toFreshState)
				sets[i].ResetAnimationLightMap();
			else
				sets[i].ApplyCurrentLightMap();
		}
	}

	public bool IsAnimationReady()
	{
		return m_AnimParams.Exists(setup => setup != null && setup.isReadyToPlay);
	}

	/// <summary>
	/// Stops the animations and closes the cut-away view.
	/// </summary>
	public void ResetToDefaultState()
	{
		for (int i = 0; i < m_AnimParams.Count; ++i)
		{
			if (m_AnimParams[i] != null)
				m_AnimParams[i].StopAnimation();
		}

		if (CrossSectionMgr != null && CrossSectionMgr.isShown)
		{
			CrossSectionMgr.ShowCrossSection(false);
		}
	}
	#endregion

	#region Paint and stickers
	/// <summary>
	/// Gives a part's material slot a material of its own. A material of a multi-material group
	/// is remembered with the group, so the whole group can be painted together.
	/// </summary>
	public Material InstantiateMaterialOrMultiMaterial(Material material, Part part, SubPart subPart, int materialIndex)
	{
		if (material == null)
			return null;

		Material instance = TelrotroUtils.InstantiateMaterial(material);

		GroupOfMaterials group = FindGroupOfMaterials(material);
		if (group != null)
		{
			MultiMaterialOwner owner;
			if (!m_MultiMaterialOwners.TryGetValue(group, out owner))
			{
				owner = new MultiMaterialOwner();
				owner.m_Original = material;
				m_MultiMaterialOwners.Add(group, owner);
			}

			MultiMaterialPaintRecord record = new MultiMaterialPaintRecord();
			record.m_Part = part;
			record.m_SubPart = subPart;
			record.m_MaterialIndex = materialIndex;
			record.m_Owner = owner;
			record.m_Instance = instance;

			owner.m_Records.Add(record);
			m_MultiMaterialRecords.Add(record);
		}

		return instance;
	}

	/// <summary>
	/// True when the material instance belongs to a multi-material group; records then gets the
	/// group's slots.
	/// </summary>
	public bool FindMultiMaterialGroupToPaint(Material material, ref List<MultiMaterialPaintRecord> records)
	{
		if (m_MultiMaterialRecords == null)
			return false;

		MultiMaterialPaintRecord found = m_MultiMaterialRecords.Find(r => r.m_Instance == material);
		if (found == null)
			return false;

		records.AddRange(found.m_Owner.m_Records);
		return true;
	}

	public Shader GetDragShader(Shader shader)
	{
		return DragShader;
	}

	public void ResetPaints()
	{
		for (int i = 0; i < AllParts.Count; ++i)
		{
			if (AllParts[i] != null)
				AllParts[i].ResetPaint();
		}
	}

	public void ResetStickers()
	{
		List<StickerRecord> removed = new List<StickerRecord>(m_Stickers);
		m_Stickers.Clear();

		for (int i = 0; i < removed.Count; ++i)
		{
			if (DeleteSticker != null)
				DeleteSticker(removed[i]);
		}
	}

	GroupOfMaterials FindGroupOfMaterials(Material material)
	{
		if (m_MultiMaterialOwners == null)
		{
			m_MultiMaterialOwners = new Dictionary<GroupOfMaterials, MultiMaterialOwner>();
			m_MultiMaterialRecords = new List<MultiMaterialPaintRecord>();
			m_MultiMaterials = GetComponentInChildren<MultiMaterials>(true);
		}

		if (m_MultiMaterials == null || m_MultiMaterials.MaterialGroups == null)
			return null;

		return m_MultiMaterials.MaterialGroups.Find(g => g.Materials != null && g.Materials.Exists(item => item.Material == material));
	}
	#endregion

	#region Save and load
	/// <summary>
	/// The saves are kept under the package name, or the object's name for a model that does not
	/// come from a bundle.
	/// </summary>
	string saveName
	{
		get { return (AssetBundleInfo != null && !string.IsNullOrEmpty(AssetBundleInfo.PackageName)) ? AssetBundleInfo.PackageName : name; }
	}

	/// <summary>
	/// Stores the job in a save slot; -1 is the current one.
	/// </summary>
	public void Save_Json(int slot = -1)
	{
		if (WorkGroup == null)
			return;

		GameSave.SaveModel(saveName, slot, JsonMapper.ToJson(GetSaveData()));
	}

	/// <summary>
	/// Restores the job of the current slot onto the freshly started assembly; false when there
	/// is none.
	/// </summary>
	public bool Load_Json()
	{
		string data = GameSave.LoadModel(saveName);
		if (string.IsNullOrEmpty(data) || WorkGroup == null)
			return false;

		Save_Model save = JsonMapper.ToObject<Save_Model>(data);
		if (save == null)
			return false;

		Apply(save);
		return true;
	}

	Save_Model GetSaveData()
	{
		Save_Model save = new Save_Model();

		save.m_WorkGroup = PartNames(WorkGroup);

		for (int i = 0; i < m_PartGroups.Count; ++i)
		{
			if (m_PartGroups[i].parts.Count > 1)
			{
				save.m_Groups.Add(SaveGroup(m_PartGroups[i].name, m_PartGroups[i]));
			}
		}

		if (hasBox && Box.bags != null)
		{
			for (int i = 0; i < Box.bags.Count; ++i)
			{
				if (Box.bags[i].workGroupStore != null)
				{
					save.m_Bags.Add(SaveGroup(Box.bags[i].name, Box.bags[i].workGroupStore));
				}
			}

			save.m_CurrentBag = Box.currentBag != null ? Box.currentBag.name : null;
		}

		for (int i = 0; i < AllParts.Count; ++i)
		{
			Part part = AllParts[i];
			if (part == null || part.paintMemory == null)
				continue;

			for (int j = 0; j < part.paintMemory.Count; ++j)
			{
				Part.PaintRecord record = part.paintMemory[j];
				if (record.paint == null)
					continue;

				Save_Paint paint = new Save_Paint();
				paint.m_Part = part.name;
				paint.m_SubPart = record.subPart != null ? part.SubParts.IndexOf(record.subPart) : -1;
				paint.m_MaterialIndex = record.index;
				paint.m_Paint = record.paint.name;
				save.m_Paints.Add(paint);
			}
		}

		for (int i = 0; i < m_Stickers.Count; ++i)
		{
			StickerRecord sticker = m_Stickers[i];
			Save_Sticker saved = new Save_Sticker();
			saved.m_Paint = sticker.Paint != null ? sticker.Paint.name : null;
			saved.m_Position = new double[] { sticker.Projector.Position.x, sticker.Projector.Position.y, sticker.Projector.Position.z };
			saved.m_Rotation = new double[] { sticker.Projector.Rotation.x, sticker.Projector.Rotation.y, sticker.Projector.Rotation.z, sticker.Projector.Rotation.w };
			saved.m_Size = sticker.Projector.Size;
			saved.m_Distance = sticker.Camera.Distance;
			saved.m_Align = (int)sticker.Camera.Align;
			saved.m_PassThrough = sticker.PassThrough;
			saved.m_Twins = sticker.Twins;
			saved.m_Mirror = sticker.Mirror;
			save.m_Stickers.Add(saved);
		}

		for (int i = 0; i < m_TapParts.Count; ++i)
		{
			save.m_TapParts.Add(m_TapParts[i].GetSaveData_Json());
		}

		if (ManualContent != null)
		{
			for (int i = 0; i < ManualContent.Chapters.Count; ++i)
			{
				Save_Chapter chapter = new Save_Chapter();
				chapter.m_FinishedPageIndex = ManualContent.Chapters[i].finishedPageIndex;
				chapter.m_ReachedPageIndex = ManualContent.Chapters[i].reachedPageIndex;
				chapter.m_NextAssemblyPageIndex = ManualContent.Chapters[i].nextAssemblyPageIndex;
				save.m_Chapters.Add(chapter);
			}
		}

		save.m_WasBuiltEver = WasBuiltEver;
		save.m_BuildStartedTime = BuildStartedTime;
		save.m_BackgroundTextureName = CurrentBackgroundTextureName;

		return save;
	}

	void Apply(Save_Model save)
	{
		// The put-back assemblies go back to the inventory as one piece each.
		for (int i = 0; i < save.m_Groups.Count; ++i)
		{
			Group group = CreateGroup(save.m_Groups[i].m_Name, false);
			TakeParts(save.m_Groups[i].m_Parts, group);
			group.Show(E_ShowStyle.Hide);
			m_PartGroups.Add(group);
		}

		// The bags' stored work groups, then the bag that was current, then the work group itself.
		if (hasBox && Box.bags != null)
		{
			for (int i = 0; i < save.m_Bags.Count; ++i)
			{
				Bag bag = Box.bags.Find(b => b.name == save.m_Bags[i].m_Name);
				if (bag != null && bag.workGroupStore != null)
				{
					TakeParts(save.m_Bags[i].m_Parts, bag.workGroupStore);
				}
			}

			if (!string.IsNullOrEmpty(save.m_CurrentBag))
			{
				Box.SetCurrentBag(save.m_CurrentBag);
			}
		}

		if (save.m_WorkGroup.Count > 0)
		{
			Group loaded = CreateGroup("Loaded", false);
			TakeParts(save.m_WorkGroup, loaded);
			m_PartGroups.Add(loaded);
			AddToWorkGroup(loaded, E_ChangeWG_Reason.Load);
		}

		if (PaintShop.Instance != null)
		{
			for (int i = 0; i < save.m_Paints.Count; ++i)
			{
				Save_Paint saved = save.m_Paints[i];
				Part part = FindPart(saved.m_Part);
				Paint paint = PaintShop.Instance.paintManager.FindPaint(saved.m_Paint);
				if (part == null || paint == null)
					continue;

				SubPart subPart = (saved.m_SubPart >= 0 && saved.m_SubPart < part.SubParts.Count) ? part.SubParts[saved.m_SubPart] : null;
				part.PaintMaterial(subPart, saved.m_MaterialIndex, paint);
			}
		}

		m_Stickers.Clear();
		for (int i = 0; i < save.m_Stickers.Count; ++i)
		{
			Save_Sticker saved = save.m_Stickers[i];
			StickerRecord sticker = new StickerRecord();
			sticker.Paint = (PaintShop.Instance != null && saved.m_Paint != null) ? PaintShop.Instance.paintManager.FindPaint(saved.m_Paint) : null;
			sticker.Projector.Position = new Vector3((float)saved.m_Position[0], (float)saved.m_Position[1], (float)saved.m_Position[2]);
			sticker.Projector.Rotation = new Quaternion((float)saved.m_Rotation[0], (float)saved.m_Rotation[1], (float)saved.m_Rotation[2], (float)saved.m_Rotation[3]);
			sticker.Projector.Size = (float)saved.m_Size;
			sticker.Camera.Distance = (float)saved.m_Distance;
			sticker.Camera.Align = (E_CameraAlign)saved.m_Align;
			sticker.PassThrough = saved.m_PassThrough;
			sticker.Twins = saved.m_Twins;
			sticker.Mirror = saved.m_Mirror;
			m_Stickers.Add(sticker);

			if (ApplySticker != null)
				ApplySticker(sticker);
		}

		for (int i = 0; i < save.m_TapParts.Count; ++i)
		{
			TapPart.Save_TapPart saved = save.m_TapParts[i];
			TapPart tapPart = m_TapParts.Find(tp => saved != null && tp.name == saved.m_TapPartName);
			if (tapPart != null)
			{
				tapPart.Load_Json(saved);
			}
		}

		if (ManualContent != null)
		{
			for (int i = 0; i < save.m_Chapters.Count && i < ManualContent.Chapters.Count; ++i)
			{
				ManualContent.Chapters[i].finishedPageIndex = save.m_Chapters[i].m_FinishedPageIndex;
				ManualContent.Chapters[i].reachedPageIndex = save.m_Chapters[i].m_ReachedPageIndex;
				ManualContent.Chapters[i].nextAssemblyPageIndex = save.m_Chapters[i].m_NextAssemblyPageIndex;
			}
		}

		WasBuiltEver = save.m_WasBuiltEver;
		BuildStartedTime = (float)save.m_BuildStartedTime;
		CurrentBackgroundTextureName = !string.IsNullOrEmpty(save.m_BackgroundTextureName) ? save.m_BackgroundTextureName : m_BackgroundTextureName;
	}

	/// <summary>
	/// Moves the named parts out of their inventory pieces into the group; emptied pieces are used
	/// up.
	/// </summary>
	void TakeParts(List<string> names, Group target)
	{
		for (int i = 0; i < names.Count; ++i)
		{
			Part part = FindPart(names[i]);
			if (part == null)
				continue;

			Group from = part.Group;
			target.AddPart(part);

			if (from != null && from != target && m_PartGroups.Contains(from))
			{
				from.parts.Remove(part);
				if (from.empty)
				{
					m_PartGroups.Remove(from);
					from.Destroy(false);
				}
			}
		}
	}

	Part FindPart(string partName)
	{
		return AllParts.Find(p => p != null && p.name == partName);
	}

	static List<string> PartNames(Group group)
	{
		List<string> names = new List<string>();
		if (group != null)
		{
			for (int i = 0; i < group.parts.Count; ++i)
			{
				names.Add(group.parts[i].name);
			}
		}
		return names;
	}

	static Save_Group SaveGroup(string groupName, Group group)
	{
		Save_Group saved = new Save_Group();
		saved.m_Name = groupName;
		saved.m_Parts = PartNames(group);
		return saved;
	}
	#endregion

	#region Helpers
	/// <summary>
	/// The model's groups sit at the root of its parts, so a part's place in its group is its
	/// place in the model.
	/// </summary>
	Group CreateGroup(string groupName, bool isWorkGroup)
	{
		Group group = new Group(groupName, isWorkGroup);
		group.gameObject.transform.parent = transform;
		group.position = RootObject.transform.position;
		return group;
	}

	void RaiseWorkGroupChanged(Group addedGroup, E_ChangeWG_Reason reason)
	{
		if (WorkGroupChanged != null)
		{
			WorkGroupChanged(WorkGroup, addedGroup, reason);
		}
	}

	void UnsubscribePlayer()
	{
		if (Player.Instance != null)
		{
			Player.Instance.DragBegins -= OnDragBegins;
			Player.Instance.DragEnds -= OnDragEnds;
		}
	}

	/// <summary>
	/// A part with a hint shows it the first time it is picked up, until it is placed.
	/// </summary>
	void OnDragBegins(Group originalGroup, Group draggedGroup)
	{
		Part part = originalGroup != null ? originalGroup.basePart : null;
		if (part == null || part.Hint == null || part.Hint.TextID <= 0 || part.Hint.ShowCount > 0)
			return;

		part.Hint.ShowCount++;

		if (ShowHint != null)
		{
			ShowHint(true, part);
		}
	}

	void OnDragEnds(Group originalGroup, Group draggedGroup, bool successfullyPlaced)
	{
		if (successfullyPlaced && ShowHint != null)
		{
			ShowHint(false, null);
		}
	}
	#endregion
}
