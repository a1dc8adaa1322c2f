/*
 * Shows the level map. Awake hides every level marker and enables the unlocked ones, Init marks
 * the current level and holds back a newly unlocked one, and ShowAnim pops the markers in and then
 * reveals it. Tapping a marker walks the sign along the road's nodes from the current level to the
 * tapped one, then saves the tapped level as current and loads its scene.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using SpriteLayerInputManager;

public class MapPageViewController : MonoBehaviour {

	[Space]
	public Transform container;
	public Transform animsContainer;

	// Game Object
	public SpriteRenderer bg;
	public Material animMat;

	public Transform roadLvs;
	List<Transform> m_PathNodes = new List<Transform>();

	public Sprite mapStatusGray;
	public Sprite mapStatusUnlocked;
	public Sprite mapStatusCurrent;
	public Sprite mapStatusClick;

	public Transform sign;

	bool m_HaveUnlockMap;
	int m_CurrentUnlockMap;

	int m_CurrentLv;
	int m_NextLv;

	void Awake()
	{

		m_CurrentLv = UnlockManager.currentLv;
		// Levels are 1-based while children are 0-based; each level's second child is its road
		// node, where the sign sits.
		sign.position = roadLvs.GetChild(m_CurrentLv - 1).GetChild(1).position;
		sign.localScale = Vector3.zero;

		for(int i = 0; i < roadLvs.childCount; i++)
		{
			var lv = roadLvs.GetChild(i);
			lv.localScale = Vector3.zero;
		}

		int unlockedLv = UnlockManager.instance.GetUnlockMapLevel();
		// With n levels unlocked, children 0 to n-1 are enabled, so 3 unlocked makes levels 1 to 3
		// clickable.
		for(int i = 0; i < unlockedLv; i++)
		{
			var lv = roadLvs.GetChild(i);
			lv.GetComponent<SpriteRenderer>().sprite = mapStatusUnlocked;
			lv.GetComponent<Collider2D>().enabled = true;
		}

		container.localScale = Vector3.one * 1.3f;
		container.DOScale(1f, 2f);
	}

	public void Init()
	{
		roadLvs.GetChild(UnlockManager.currentLv - 1).GetComponent<SpriteRenderer>().sprite = mapStatusCurrent; 

		// The key is removed once read, so the unlock animation plays on one visit only. The
		// marker stays gray and unclickable until ShowAnim reveals it.
		if (BasePageManager.sharedData.ContainsKey("UnlockedMap"))
		{
			m_CurrentUnlockMap = (int)BasePageManager.sharedData["UnlockedMap"];
			BasePageManager.sharedData.Remove("UnlockedMap");
			m_HaveUnlockMap = true;

			var lv = roadLvs.GetChild(m_CurrentUnlockMap - 1);
			lv.GetComponent<SpriteRenderer>().sprite = mapStatusGray;
			lv.GetComponent<Collider2D>().enabled = false;
		}
	}

	public IEnumerator ShowAnim()
	{
		yield return new WaitForSeconds(0.7f);

		for(int i = 0; i < roadLvs.childCount; i++)
		{
			var lv = roadLvs.GetChild(i);
			lv.DOScale(0.8f, 0.5f).SetEase(Ease.OutBack);
			AudioManager.Instance.PlaySoundEffect("UI/button_common");
			yield return new WaitForSeconds(0.1f);
		}

		if(m_HaveUnlockMap)
		{
			var lv = roadLvs.GetChild(m_CurrentUnlockMap - 1);
			lv.GetComponent<SpriteRenderer>().sprite = mapStatusUnlocked;
			lv.GetComponent<Collider2D>().enabled = true;

			MapPageManager.Instance.togetherParticle.transform.position = lv.GetChild(0).position;
			MapPageManager.Instance.togetherParticle.Play();

			AudioManager.Instance.PlaySoundEffect("UI/shiny");
		}

		AudioManager.Instance.PlaySoundEffect("UI/show");
		sign.DOScale(1f, 0.4f).SetEase(Ease.OutBack);
	}

	void OnClick(TouchEvent evt)
	{
		BlockLayer.Show("BlockLayer2");
		AudioManager.Instance.PlaySoundEffect("UI/level_button");
		// Takes the tapped object's name from its second character on, so a name whose tail is 4
		// selects level 4.
		m_NextLv = int.Parse(evt.pointerOnObject.name.Substring(1));

		MapPageManager.Instance.togetherParticle.transform.position = evt.pointerOnObject.transform.GetChild(0).position;
		MapPageManager.Instance.togetherParticle.Play();

		var seq = DOTween.Sequence();

		Vector3 levelScale = Vector3.one;
		float scaleNum = 0.13f;

		float duration = 0.5f;

		// Squash and stretch: 1.13 by 0.87 for 0.125s, then 0.87 by 1.13 for 0.125s, then back to
		// 1 over about 0.167s.
		seq.Append(evt.pointerOnObject.transform.DOScale(new Vector3(levelScale.x + scaleNum, levelScale.y - scaleNum, 1f), duration / 4f));
		seq.Append(evt.pointerOnObject.transform.DOScale(new Vector3(levelScale.x - scaleNum, levelScale.y + scaleNum, 1f), duration / 4f));
		seq.Append(evt.pointerOnObject.transform.DOScale(new Vector3(levelScale.x, levelScale.y, 1f), duration / 3f));

		seq.Play();

		if(m_NextLv == m_CurrentLv)
		{
			roadLvs.GetChild(m_NextLv - 1).GetComponent<SpriteRenderer>().sprite = mapStatusClick;

			LoadNextLv();
		}
		else
		{
			int minIndex = Mathf.Min(m_CurrentLv, m_NextLv);
			int maxIndex = Mathf.Max(m_CurrentLv, m_NextLv);

			m_PathNodes.Clear();
			// Collects the road nodes of every level from min to max inclusive, so moving from
			// current 2 to tapped 5 gives levels 2, 3, 4 and 5. The list is reversed when moving
			// back, so the walk starts at the current level.
			for(int i = minIndex - 1; i < maxIndex; i++)
			{
				var child = roadLvs.GetChild(i).GetChild(1);
				m_PathNodes.Add(child);
			}

			if(m_NextLv < m_CurrentLv)
			{
				m_PathNodes.Reverse();
			}

			roadLvs.GetChild(m_CurrentLv - 1).GetComponent<SpriteRenderer>().sprite = mapStatusUnlocked;

			StartCoroutine(Move());
		}
	}

	IEnumerator Move()
	{
		// Each call moves to one node and starts a fresh coroutine for the rest, taking 0.5s per
		// unit of distance. The first node belongs to the current level, where the sign already
		// sits.
		if(m_PathNodes.Count > 0)
		{
			var node = m_PathNodes[0];

			m_PathNodes.RemoveAt(0);

			sign.DOKill();

			var distance = Vector2.Distance(node.position, sign.position);
			yield return sign.DOMove(node.position, distance * 0.5f)
				.SetEase(Ease.Linear).WaitForCompletion();
			
			StartCoroutine(Move());
		}
		else
		{
			m_CurrentLv = m_NextLv;
			roadLvs.GetChild(m_NextLv - 1).GetComponent<SpriteRenderer>().sprite = mapStatusClick;
			LoadNextLv();
		}
	}

	void LoadNextLv()
	{
		// Level numbers 2 to 6 map to their scene names; any other number loads Level1.
		string level = "Level1";
		if(m_NextLv == 2)
		{
			level = "Level2";
		}
		else if(m_NextLv == 3)
		{
			level = "Level3";
		}
		else if(m_NextLv == 4)
		{
			level = "Level4";
		}
		else if(m_NextLv == 5)
		{
			level = "Level5";
		}
		else if(m_NextLv == 6)
		{
			level = "Level6";
		}

		// Stored before loading; Awake and Init read this value to place the sign and mark the
		// current level the next time the map opens.
		UnlockManager.currentLv = m_NextLv;
		UnlockManager.instance.SaveCurrentlv();

		container.DOScale(1.3f, 3f);

		var loading = Loading.Create(level, 1f);
		loading.OnLoadStart += (obj) => 
		{
			if(!PluginManager.Instance.IsAdRemovedByIAP)
			{
				PluginManager.Instance.adsPlugin.ShowAd(AdPosition.Scene);
			}
		};
	}

	void OnEnable()
	{
		Messenger.AddListener("event_unlock_level", OnUnlockAllLevel);
	}

	void OnDisable()
	{
		Messenger.RemoveListener("event_unlock_level", OnUnlockAllLevel);
	}

	void OnUnlockAllLevel()
	{
		var unlockedLv = UnlockManager.instance.GetUnlockMapLevel();
		for(int i = 0; i < unlockedLv; i++)
		{
			var lv = roadLvs.GetChild(i);
			// Reapplies the unlock state when the unlock event arrives, keeping the current
			// level's own sprite.
			lv.GetComponent<SpriteRenderer>().sprite = i == m_CurrentLv - 1 ? mapStatusCurrent : mapStatusUnlocked;
			lv.GetComponent<Collider2D>().enabled = true;
		}
	}
}
