/*
 * Drives a three-row carousel menu where the player picks a multiplayer avatar, pet and jewel, and
 * shows the saved picks on a floating button. InitMultiplayerAvatarsMenu reads the saved choices
 * and wires the buttons by callback name, then builds the item lists with UpdateAvailableItems and
 * the button preview with ShowButtonItems. Opening the menu sets the shared scene busy flag and
 * menuStatus_ to Transition, fades the bars in, and lays each row out around its selected item.
 * Arrow callbacks shift a row's center index by one and tween the five nearest slots. Closing
 * stores the centered items' IDs in PlayerData, saves them, and refreshes the preview.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MultiplayerAvatarsMenu : MultiplayerMenu
{
	/// <summary>
	/// Carousel rows in ascending item-type order; a row's list index is its carousel position,
	/// which differs from itemID whenever a lower type is skipped.
	/// </summary>
	List<MultiplayerAvatar> avatars_;
	List<MultiplayerPet> pets_;
	List<MultiplayerJewel> jewels_;
	MenuButton avatarButton_;
	MenuButton backButton_;
	
	MenuButton leftArrow_, rightArrow_, petLeftArrow_, petRightArrow_, jewelLeftArrow_, jewelRightArrow_;
	Transform bar1_, bar2_, bar3_, blankButton1_, blankButton2_, blankButton3_;
	
	/// <summary>
	/// selected* fields hold item IDs, while center* fields hold list indices into avatars_, pets_
	/// and jewels_; each arrow callback updates both together.
	/// </summary>
	int selectedAvatar_, selectedPet_, selectedJewel_, centerAvatar_, centerPet_, centerJewel_;
	MultiplayerAvatar buttonAvatar_;
	MultiplayerPet buttonPet_;
	MultiplayerJewel buttonJewel_;
	
	/// <summary>
	/// Five slots spaced 430 units apart on x: two off-screen (±860), two neighbor slots (±430) and
	/// the middle one at 0; all sit at z = -1 inside their bar.
	/// </summary>
	Vector3 posHiddenLeft_ = new Vector3(-860, 0, -1);
	Vector3 posShowedLeft_ = new Vector3(-430, 0, -1);
	Vector3 posCencer_ = new Vector3(0,0, -1);
	Vector3 posShowedRight_ = new Vector3(430,0, -1);
	Vector3 posHiddenRight_ = new Vector3(860, 0, -1);
	
	/// <summary>
	/// Indexed by item type, so each array needs an entry for every type up to the matching
	/// kNumberOf constant, and for every ID PlayerData can hold.
	/// </summary>
	public RuntimeAnimatorController[] avatars_animators;
	public RuntimeAnimatorController[] pets_animators;
	public Sprite[] jewels_sprites;
	
	/// <summary>
	/// Cached instance for GetThis; cleared in OnDestroy so a destroyed menu is never handed out.
	/// </summary>
	static MultiplayerAvatarsMenu multiplayerAvatarsMenu;

	public AudioClip SFX_menu_click, SFX_map_city_nope;
	
	/// <summary>
	/// Lazily fetches the menu object from CacheManager on first use and returns the same component
	/// afterwards.
	/// </summary>
	public static MultiplayerAvatarsMenu GetThis()
	{
		if(multiplayerAvatarsMenu == null)
		{
			multiplayerAvatarsMenu = CacheManager.GetThis().GetFromCache("MultiplayerAvatarsMenu", "muultiplayer").GetComponent<MultiplayerAvatarsMenu>();	
		}
		
		return multiplayerAvatarsMenu;
	}
	
	
	void OnDestroy()
	{
		multiplayerAvatarsMenu = null;	
	}
	
	
	/// <summary>
	/// Reuses the cached instance but runs InitMultiplayerAvatarsMenu on every call, so selections
	/// and item lists are rebuilt each time.
	/// </summary>
	public static MultiplayerAvatarsMenu CreateMultiplayerAvatarsMenu()
	{
		if(multiplayerAvatarsMenu == null)
			multiplayerAvatarsMenu = GetThis();
		
		multiplayerAvatarsMenu.InitMultiplayerAvatarsMenu();
		
		return multiplayerAvatarsMenu;
	}
	
	public void InitMultiplayerAvatarsMenu()
	{
		// Saved choices are item IDs; ShowStartingAvatars later turns them into list indices.
		selectedAvatar_ = PlayerData.GetThis().mpAvatarSelected;
		selectedPet_ = PlayerData.GetThis().mpPetSelected;
		selectedJewel_ = PlayerData.GetThis().mpJewelSelected;
		centerAvatar_ = 0;
		centerPet_ = 0;
		centerJewel_ = 0;
		
		avatarButton_ = transform.Find("avatarButton").GetComponent<MenuButton>();
		// Buttons are bound by method name, so renaming any callback below also requires changing
		// the string passed here.
		avatarButton_.Init(gameObject, "AvatarButtonCallback", string.Empty);
		
		StartCoroutine(Floating.GetThis().Run(avatarButton_.transform, 0.2f, 10, 5));	//Float animation
		
		
		backButton_ = transform.Find("backButton").GetComponent<MenuButton>();
		backButton_.Init(gameObject, "BackButtonCallback", StringResources.GetThis().GetString("Shop_Empty_Ok"));
		// Back button and all three bars start hidden; OpenAvatarMenu activates and fades them in.
		backButton_.gameObject.SetActive(false);
		
		
		
		bar1_ = transform.Find("bar_avatar");
		bar1_.gameObject.SetActive(false);
		
		bar2_ = transform.Find("bar_pet");
		bar2_.gameObject.SetActive(false);
		
		bar3_ = transform.Find("bar_jewel");
		bar3_.gameObject.SetActive(false);
		
		
		// The left arrow is bound to RightAvatarButtonCallback, which moves toward index 0, and
		// the right arrow to LeftAvatarButtonCallback, which moves toward the end; the pet and
		// jewel arrows are wired the same way.
		leftArrow_ = bar1_.Find("leftArrow").GetComponent<MenuButton>();
		leftArrow_.Init(gameObject, "RightAvatarButtonCallback", string.Empty);
		
		rightArrow_ = bar1_.Find("rightArrow").GetComponent<MenuButton>();
		rightArrow_.Init(gameObject, "LeftAvatarButtonCallback", string.Empty);
		
		
		petLeftArrow_ = bar2_.Find("leftArrow").GetComponent<MenuButton>();
		petLeftArrow_.Init(gameObject, "RightPetButtonCallback", string.Empty);
		
		petRightArrow_ = bar2_.Find("rightArrow").GetComponent<MenuButton>();
		petRightArrow_.Init(gameObject, "LeftPetButtonCallback", string.Empty);
		
		
		jewelLeftArrow_ = bar3_.Find("leftArrow").GetComponent<MenuButton>();
		jewelLeftArrow_.Init(gameObject, "RightJewelButtonCallback", string.Empty);
		
		jewelRightArrow_ = bar3_.Find("rightArrow").GetComponent<MenuButton>();
		jewelRightArrow_.Init(gameObject, "LeftJewelButtonCallback", string.Empty);
		
		
		
		blankButton1_ = bar1_.Find("frame");

		blankButton2_ = bar2_.Find("frame");

		blankButton3_ = bar3_.Find("frame");
		
		
		
		
		// Buttons handed to the base class menu list.
		menu_ = new List<MenuButton>{avatarButton_, backButton_, leftArrow_, rightArrow_, petLeftArrow_, petRightArrow_, jewelLeftArrow_, jewelRightArrow_};
		
		menuStatus_ = MultiplayerMenuScene.MenuStatus.Closed;

		// Lists must exist before UpdateAvailableItems, which iterates them to destroy old items.
		avatars_ = new List<MultiplayerAvatar>();
		pets_ = new List<MultiplayerPet>();
		jewels_ = new List<MultiplayerJewel>();
		
		UpdateAvailableItems();
		
		ShowButtonItems();
	}
	
	/// <summary>
	/// Destroys any previously built items and rebuilds all three rows in ascending type order.
	/// Each new item starts inactive, parented to its bar at local z = -1, with its animator
	/// controller or sprite taken from the per-type arrays.
	/// </summary>
	public void UpdateAvailableItems()
	{		
		foreach(MultiplayerAvatar a in avatars_)
			DelayDestroy.Run(a.gameObject, 0);
		
		foreach(MultiplayerPet p in pets_)
			DelayDestroy.Run(p.gameObject, 0);
		
		foreach(MultiplayerJewel j in jewels_)
			DelayDestroy.Run(j.gameObject, 0);
		
		
		
		
		avatars_ = new List<MultiplayerAvatar>();
		
		bool FOR_TEST_showAll = true;
		
		for (int i=0; i < MultiplayerAvatar.kNumberOfAvatars; i++) 
		{
			if(PlayerData.GetThis().UnlockedMultiplayerItem(MultiplayerMenuScene.ItemType.Avatar, i) || FOR_TEST_showAll)
			{
				MultiplayerAvatar avatar = MultiplayerAvatar.AvatarWithType(i);
				avatar.gameObject.SetActive(false);
				avatar.transform.parent = bar1_.transform;
				avatar.transform.localPosition = Vector3.back;
				avatar.GetComponent<Animator>().runtimeAnimatorController = avatars_animators[i];
				
				avatars_.Add(avatar);
			}
		}
		
		
		pets_ = new List<MultiplayerPet>();
		
		for (int i=0; i < MultiplayerPet.kNumberOfPets; i++) 
		{
			if(PlayerData.GetThis().UnlockedMultiplayerItem(MultiplayerMenuScene.ItemType.Pet, i) || FOR_TEST_showAll)
			{
				MultiplayerPet pet = MultiplayerPet.MultiplayerPetWithType(i);
				pet.gameObject.SetActive(false);
				pet.transform.parent = bar2_.transform;
				pet.transform.localPosition = Vector3.back;
				pet.GetComponent<Animator>().runtimeAnimatorController = pets_animators[i];
				
				pets_.Add(pet);
			}
		}
		
		
		jewels_ = new List<MultiplayerJewel>();
		
		for (int i=0; i < MultiplayerJewel.kNumberOfJewels; i++) 
		{
			if(PlayerData.GetThis().UnlockedMultiplayerItem(MultiplayerMenuScene.ItemType.Jewel, i) || FOR_TEST_showAll)
			{
				MultiplayerJewel jewel = MultiplayerJewel.JewelWithType(i);
				jewel.gameObject.SetActive(false);
				jewel.transform.parent = bar3_.transform;
				jewel.transform.localPosition = Vector3.back;
				jewel.GetComponent<SpriteRenderer>().sprite = jewels_sprites[i];
				
				jewels_.Add(jewel);				
			}
		}
	}
	
	//Open avatar bar callback
	void AvatarButtonCallback()
	{
		if(!scene_.busy && menuStatus_ == MultiplayerMenuScene.MenuStatus.Closed)
		{
			TouchAura.AuraNOSFX(avatarButton_.transform.position);
			
			menuStatus_ = MultiplayerMenuScene.MenuStatus.Transition;
			AudioManager.PlaySound(SFX_menu_click, false, "SFX");
			
			scene_.HideMainMenu();
			scene_.HidePowerMenu();
			scene_.HideShopMenu();
			
			scene_.SetTitleText(StringResources.GetThis().GetString("multiplayer_avatarmenu"));
			
			scene_.busy = true;
			
			StartCoroutine(OpenAvatarMenu());
		}
	}
	
	//Close avatar bar callback
	void BackButtonCallback()
	{
		if(!scene_.busy && menuStatus_ == MultiplayerMenuScene.MenuStatus.Open)
		{
			menuStatus_ = MultiplayerMenuScene.MenuStatus.Transition;
			scene_.busy = true;
			
			AudioManager.PlaySound(SFX_menu_click, false, "SFX");
			
			StartCoroutine(CloseAvatarMenu());
		}
	}
	
	
	/// <summary>
	/// Timeline: the avatar button fades out while the bars and back button fade in over 0.3 s.
	/// After that wait the button is deactivated, fade-outs start on every item, and the row layout
	/// is shown; a second 0.3 s wait passes before input is allowed again.
	/// </summary>
	public IEnumerator OpenAvatarMenu()
	{
		StartCoroutine(FadeTo.GetThis().Run(avatarButton_.transform, 0.3f, 0));
		
		bar1_.gameObject.SetActive(true);
		StartCoroutine(FadeTo.GetThis().Run(bar1_, 0.3f, 1));
		
		bar2_.gameObject.SetActive(true);
		StartCoroutine(FadeTo.GetThis().Run(bar2_, 0.3f, 1));
		
		bar3_.gameObject.SetActive(true);
		StartCoroutine(FadeTo.GetThis().Run(bar3_, 0.3f, 1));
		
		
		backButton_.gameObject.SetActive(true);
		StartCoroutine(FadeTo.GetThis().Run(backButton_.transform, 0.3f, 1));
		
		
		// Sets the arrows from the current center indices before the layout is rebuilt;
		// ShowStartingAvatars calls this again once the indices are updated.
		UpdateSelectionArrows();
		
		
		//Hide all avatars and pets before show them
		foreach(MultiplayerAvatar a in avatars_)
			a.gameObject.SetActive(false);
		
		foreach(MultiplayerPet p in pets_)
			p.gameObject.SetActive(false);
		
		foreach(MultiplayerJewel j in jewels_)
			j.gameObject.SetActive(false);

		// Items are deactivated before this wait so none are visible at stale positions while the
		// bars fade in.
		yield return new WaitForSeconds(0.3f);
		
		
		avatarButton_.gameObject.SetActive(false);
		
		
		//Fade out all avatars and pets
		foreach(MultiplayerAvatar a in avatars_)
			StartCoroutine(FadeTo.GetThis().Run(a.transform, 0.3f, 0));
		
		foreach(MultiplayerPet p in pets_)
			StartCoroutine(FadeTo.GetThis().Run(p.transform, 0.3f, 0));
		
		foreach(MultiplayerJewel j in jewels_)
			StartCoroutine(FadeTo.GetThis().Run(j.transform, 0.3f, 0));
		
		
		//Show selection characteres
		ShowStartingAvatars();
		
		
		yield return new WaitForSeconds(0.3f);
		
		
		OpenAvatarMenuDidFinish();
	}
	
	void OpenAvatarMenuDidFinish()
	{
		menuStatus_ = MultiplayerMenuScene.MenuStatus.Open;
		scene_.busy = false;
	}
	
	/// <summary>
	/// Needs every list to be non-empty, because it indexes each one at its center. IDs are saved,
	/// not indices, so the choice survives a change in which items are listed.
	/// </summary>
	public IEnumerator CloseAvatarMenu()
	{
		PlayerData.GetThis().mpAvatarSelected = avatars_[centerAvatar_].itemID;
		PlayerData.GetThis().mpPetSelected = pets_[centerPet_].itemID;
		PlayerData.GetThis().mpJewelSelected = jewels_[centerJewel_].itemID;
		PlayerData.GetThis().SaveSharedPlayerData();
		
		// Runs before the fades so the button preview already shows the new picks when it
		// reappears.
		ShowButtonItems();
		
		
		StartCoroutine(FadeTo.GetThis().Run(bar1_, 0.3f, 0));
		StartCoroutine(FadeTo.GetThis().Run(bar2_, 0.3f, 0));
		StartCoroutine(FadeTo.GetThis().Run(bar3_, 0.3f, 0));
		
		StartCoroutine(FadeTo.GetThis().Run(backButton_.transform, 0.3f, 0));
		
		yield return new WaitForSeconds(0.3f);
		
		
		// Bars are deactivated only after the 0.3 s fade-out has finished.
		bar1_.gameObject.SetActive(false);
		bar2_.gameObject.SetActive(false);
		bar3_.gameObject.SetActive(false);
		backButton_.gameObject.SetActive(false);
		
		
		avatarButton_.gameObject.SetActive(true);
		StartCoroutine(FadeTo.GetThis().Run(avatarButton_.transform, 0.3f, 1));
		
		
		CloseMenuDidFinish();
	}
	
	
	/// <summary>
	/// For each row, finds the item whose itemID matches the saved selection, places it in the
	/// middle at full alpha and records its index as the center. Its immediate neighbors fade to
	/// 0.51 at ±430. Every item further out is sent off-screen, made inactive and set to zero
	/// alpha. Example with 5 avatars and the selection at index 2: 0 is hidden left, 1 is shown
	/// left, 2 is centered, 3 is shown right and 4 is hidden right.
	/// </summary>
	public void ShowStartingAvatars()
	{
		UpdateSelectionArrows();
		
		//AVATARS
		int tpos = 0, id1 = 0;
		
		foreach(MultiplayerAvatar a in avatars_)
		{
			if(a.itemID == selectedAvatar_)
			{
				id1 = tpos;
				
				centerAvatar_ = tpos;
				
				a.transform.localPosition = posCencer_;
				a.gameObject.SetActive(true);	
				
				StartCoroutine(FadeTo.GetThis().Run(a.transform, 0.3f, 1));
			}
			
			tpos++;
		}
		
		// With id1 = 0 there is no left neighbor; with id1 = 1 only index 0 is shown left and the
		// hide loop is skipped.
		if(id1 >= 1)
		{
			if(id1 >= 2)
			{
				// Hides indices 0 to id1-2; id1-1 is the visible left neighbor.
				for(int i=0; i<id1-1; i++)
				{
					MultiplayerAvatar a = avatars_[i];
					
					a.transform.localPosition = posHiddenLeft_;
					a.gameObject.SetActive(false);
					a.GetComponent<SpriteRenderer>().color = new Color(1, 1, 1, 0);
				}
			}
			
			MultiplayerAvatar l = avatars_[id1-1];
			
			l.transform.localPosition = posShowedLeft_;
			l.gameObject.SetActive(true);
			
			StartCoroutine(FadeTo.GetThis().Run(l.transform, 0.3f, 0.51f));
		}
		
		// The right side mirrors the left: id1+1 becomes the shown neighbor and id1+2 onward are
		// hidden, which needs at least two items after the center.
		if(id1 < avatars_.Count - 1)
		{
			if(id1 < avatars_.Count - 2)
			{
				for(int i=id1+2; i<avatars_.Count; i++)
				{
					MultiplayerAvatar a = avatars_[i];
					
					a.transform.localPosition = posHiddenRight_;
					a.gameObject.SetActive(false);
					a.GetComponent<SpriteRenderer>().color = new Color(1, 1, 1, 0);
				}
			}
			
			MultiplayerAvatar r = avatars_[id1+1];
			
			r.transform.localPosition = posShowedRight_;
			r.gameObject.SetActive(true);
			
			StartCoroutine(FadeTo.GetThis().Run(r.transform, 0.3f, 0.51f));
		}
		
		
		//PETS
		tpos = 0;
		int id2 = 0;
		
		foreach(MultiplayerPet p in pets_)
		{
			if(p.itemID == selectedPet_)
			{
				id2 = tpos;
				
				centerPet_ = tpos;
				
				p.transform.localPosition = posCencer_;
				p.gameObject.SetActive(true);	
				
				StartCoroutine(FadeTo.GetThis().Run(p.transform, 0.3f, 1));
			}
			
			tpos++;
		}
		
		if(id2 >= 1)
		{
			if(id2 >= 2)
			{
				for(int i=0; i<id2-1; i++)
				{
					MultiplayerPet p = pets_[i];
					
					p.transform.localPosition = posHiddenLeft_;
					p.gameObject.SetActive(false);
					p.GetComponent<SpriteRenderer>().color = new Color(1, 1, 1, 0);
				}
			}
			
			MultiplayerPet l = pets_[id2-1];
			
			l.transform.localPosition = posShowedLeft_;
			l.gameObject.SetActive(true);
			
			StartCoroutine(FadeTo.GetThis().Run(l.transform, 0.3f, 0.51f));
		}
		
		if(id2 < pets_.Count - 1)
		{
			if(id2 < pets_.Count - 2)
			{
				for(int i=id2+2; i<pets_.Count; i++)
				{
					MultiplayerPet p = pets_[i];
					
					p.transform.localPosition = posHiddenRight_;
					p.gameObject.SetActive(false);
					p.GetComponent<SpriteRenderer>().color = new Color(1, 1, 1, 0);
				}
			}
			
			MultiplayerPet r = pets_[id2+1];
			
			r.transform.localPosition = posShowedRight_;
			r.gameObject.SetActive(true);
			
			StartCoroutine(FadeTo.GetThis().Run(r.transform, 0.3f, 0.51f));
		}
		
		
		//JEWELS
		tpos = 0;
		int id3 = 0;
		
		foreach(MultiplayerJewel j in jewels_)
		{
			if(j.itemID == selectedJewel_)
			{
				id3 = tpos;
				
				centerJewel_ = tpos;
				
				j.transform.localPosition = posCencer_;
				j.gameObject.SetActive(true);	
				
				StartCoroutine(FadeTo.GetThis().Run(j.transform, 0.3f, 1));
			}
			
			tpos++;
		}
		
		if(id3 >= 1)
		{
			if(id3 >= 2)
			{
				for(int i=0; i<id3-1; i++)
				{
					MultiplayerJewel j = jewels_[i];
					
					j.transform.localPosition = posHiddenLeft_;
					j.gameObject.SetActive(false);
					j.GetComponent<SpriteRenderer>().color = new Color(1, 1, 1, 0);
				}
			}
			
			MultiplayerJewel l = jewels_[id3-1];
			
			l.transform.localPosition = posShowedLeft_;
			l.gameObject.SetActive(true);
			
			StartCoroutine(FadeTo.GetThis().Run(l.transform, 0.3f, 0.51f));
		}
		
		if(id3 < jewels_.Count - 1)
		{
			if(id3 < jewels_.Count - 2)
			{
				for(int i=id3+2; i<jewels_.Count; i++)
				{
					MultiplayerJewel j = jewels_[i];
					
					j.transform.localPosition = posHiddenRight_;
					j.gameObject.SetActive(false);
					j.GetComponent<SpriteRenderer>().color = new Color(1, 1, 1, 0);
				}
			}
			
			MultiplayerJewel r = jewels_[id3+1];
			
			r.transform.localPosition = posShowedRight_;
			r.gameObject.SetActive(true);
			
			StartCoroutine(FadeTo.GetThis().Run(r.transform, 0.3f, 0.51f));
		}
		
		// Run again because the center indices found above may differ from the values used in the
		// first call.
		UpdateSelectionArrows();
	}
	                                                                               
	/// <summary>
	/// Advances the avatar row by one position. The nope sound depends only on the arrow's enabled
	/// state and plays before the open-state check. Only indices center-2 to center+2 are tweened,
	/// since items further out are already hidden. Example: moving the center from 1 to 2 hides
	/// item 0 left, moves item 1 left, item 2 to the middle and item 3 right, and hides item 4
	/// right.
	/// </summary>
	void LeftAvatarButtonCallback()
	{
		if(!rightArrow_.IsEnabled())
			AudioManager.PlaySound(SFX_map_city_nope, false, "SFX");

		if(menuStatus_ != MultiplayerMenuScene.MenuStatus.Open) return;
		
		// Stops at the last index so centerAvatar_ + 1 never goes past the list.
		if(centerAvatar_ == avatars_.Count - 1) return;
		
		TouchAura.AuraNOSFX(rightArrow_.transform.position);
		
		AudioManager.PlaySound(SFX_menu_click, false, "SFX");
		
		centerAvatar_++;
		
		// Keeps the ID in step with the index, so a later ShowStartingAvatars reopens on this
		// item.
		selectedAvatar_ = avatars_[centerAvatar_].itemID;
		
		if(centerAvatar_ - 2 >= 0)
			HideToLeft(avatars_[centerAvatar_ - 2].transform);
		
		if(centerAvatar_ - 1 >= 0)
			MoveToLeft(avatars_[centerAvatar_ - 1].transform);
		
		MoveToCenter(avatars_[centerAvatar_].transform);
		
		if(centerAvatar_ + 1 < avatars_.Count)
			MoveToRight(avatars_[centerAvatar_ + 1].transform);
		
		if(centerAvatar_ + 2 < avatars_.Count)
			HideToRight(avatars_[centerAvatar_ + 2].transform);
		
		StartCoroutine(MenuTransitionEnded());
	}
	
	/// <summary>
	/// Fades to zero while sliding off-screen left; the object stays active.
	/// </summary>
	void HideToLeft(Transform obj)
	{	
		StartCoroutine(FadeTo.GetThis().Run(obj, 0.3f, 0));
		
		StartCoroutine(MoveTo.Run(obj, 0.3f, posHiddenLeft_, MoveTo.Movement.Lineal));
	}
	
	/// <summary>
	/// Reactivates first, because ShowStartingAvatars may have deactivated items it placed
	/// off-screen.
	/// </summary>
	void MoveToLeft(Transform obj)
	{
		obj.gameObject.SetActive(true);
		
		StartCoroutine(FadeTo.GetThis().Run(obj, 0.3f, 0.51f));
		
		StartCoroutine(MoveTo.Run(obj, 0.3f, posShowedLeft_, MoveTo.Movement.Lineal));
	}
	
	/// <summary>
	/// Full alpha in the middle slot; the 0.3 s duration matches the wait in MenuTransitionEnded.
	/// </summary>
	void MoveToCenter(Transform obj)
	{
		obj.gameObject.SetActive(true);
		
		StartCoroutine(FadeTo.GetThis().Run(obj, 0.3f, 1));
		
		StartCoroutine(MoveTo.Run(obj, 0.3f, posCencer_, MoveTo.Movement.Lineal));
	}
	
	void MoveToRight(Transform obj)
	{
		obj.gameObject.SetActive(true);
		
		StartCoroutine(FadeTo.GetThis().Run(obj, 0.3f, 0.51f));
		
		StartCoroutine(MoveTo.Run(obj, 0.3f, posShowedRight_, MoveTo.Movement.Lineal));
	}
	
	/// <summary>
	/// Mirror of HideToLeft for the right edge.
	/// </summary>
	void HideToRight(Transform obj)
	{	
		StartCoroutine(FadeTo.GetThis().Run(obj, 0.3f, 0));
		
		StartCoroutine(MoveTo.Run(obj, 0.3f, posHiddenRight_, MoveTo.Movement.Lineal));
	}
	
	/// <summary>
	/// Pet version of LeftAvatarButtonCallback, using centerPet_ and the pet arrows.
	/// </summary>
	void LeftPetButtonCallback()
	{
		if(!petRightArrow_.IsEnabled())
			AudioManager.PlaySound(SFX_map_city_nope, false, "SFX");

		if(menuStatus_ != MultiplayerMenuScene.MenuStatus.Open) return;
		
		if(centerPet_ == pets_.Count - 1) return;
		
		TouchAura.AuraNOSFX(petRightArrow_.transform.position);
		
		AudioManager.PlaySound(SFX_menu_click, false, "SFX");
		
		centerPet_++;
		
		selectedPet_ = pets_[centerPet_].itemID;
		
		if(centerPet_ - 2 >= 0)
			HideToLeft(pets_[centerPet_ - 2].transform);
		
		if(centerPet_ - 1 >= 0)
			MoveToLeft(pets_[centerPet_ - 1].transform);
		
		MoveToCenter(pets_[centerPet_].transform);
		
		if(centerPet_ + 1 < pets_.Count)
			MoveToRight(pets_[centerPet_ + 1].transform);
		
		if(centerPet_ + 2 < pets_.Count)
			HideToRight(pets_[centerPet_ + 2].transform);
		
		StartCoroutine(MenuTransitionEnded());
	}

	/// <summary>
	/// Jewel version of LeftAvatarButtonCallback, using centerJewel_ and the jewel arrows.
	/// </summary>
	void LeftJewelButtonCallback()
	{
		if(!jewelRightArrow_.IsEnabled())
			AudioManager.PlaySound(SFX_map_city_nope, false, "SFX");

		if(menuStatus_ != MultiplayerMenuScene.MenuStatus.Open) return;
		
		if(centerJewel_ == jewels_.Count - 1) return;
		
		TouchAura.AuraNOSFX(jewelRightArrow_.transform.position);
		
		AudioManager.PlaySound(SFX_menu_click, false, "SFX");
		
		centerJewel_++;
		
		selectedJewel_ = jewels_[centerJewel_].itemID;
		
		if(centerJewel_ - 2 >= 0)
			HideToLeft(jewels_[centerJewel_ - 2].transform);
		
		if(centerJewel_ - 1 >= 0)
			MoveToLeft(jewels_[centerJewel_ - 1].transform);
		
		MoveToCenter(jewels_[centerJewel_].transform);
		
		if(centerJewel_ + 1 < jewels_.Count)
			MoveToRight(jewels_[centerJewel_ + 1].transform);
		
		if(centerJewel_ + 2 < jewels_.Count)
			HideToRight(jewels_[centerJewel_ + 2].transform);
		
		StartCoroutine(MenuTransitionEnded());
	}
	
	/// <summary>
	/// Moves the avatar row toward index 0; it is the reverse of LeftAvatarButtonCallback and
	/// tweens the same five slots around the new center.
	/// </summary>
	void RightAvatarButtonCallback()
	{
		if(!leftArrow_.IsEnabled())
			AudioManager.PlaySound(SFX_map_city_nope, false, "SFX");
		
		if(menuStatus_ != MultiplayerMenuScene.MenuStatus.Open) return;
		
		// Stops at index 0 so centerAvatar_ - 1 never goes negative.
		if(centerAvatar_ == 0) return;
		
		TouchAura.AuraNOSFX(leftArrow_.transform.position);
		
		AudioManager.PlaySound(SFX_menu_click, false, "SFX");
		
		centerAvatar_--;
		
		selectedAvatar_ = avatars_[centerAvatar_].itemID;
		
		if(centerAvatar_ - 2 >= 0)
			HideToLeft(avatars_[centerAvatar_ - 2].transform);
		
		if(centerAvatar_ - 1 >= 0)
			MoveToLeft(avatars_[centerAvatar_ - 1].transform);
		
		MoveToCenter(avatars_[centerAvatar_].transform);
		
		if(centerAvatar_ + 1 < avatars_.Count)
			MoveToRight(avatars_[centerAvatar_ + 1].transform);
		
		if(centerAvatar_ + 2 < avatars_.Count)
			HideToRight(avatars_[centerAvatar_ + 2].transform);
		
		StartCoroutine(MenuTransitionEnded());
	}
	
	/// <summary>
	/// Pet version of RightAvatarButtonCallback.
	/// </summary>
	void RightPetButtonCallback()
	{
		if(!petLeftArrow_.IsEnabled())
			AudioManager.PlaySound(SFX_map_city_nope, false, "SFX");
		
		if(menuStatus_ != MultiplayerMenuScene.MenuStatus.Open) return;
		
		if(centerPet_ == 0) return;
		
		TouchAura.AuraNOSFX(petLeftArrow_.transform.position);
		
		AudioManager.PlaySound(SFX_menu_click, false, "SFX");
		
		centerPet_--;
		
		selectedPet_ = pets_[centerPet_].itemID;
		
		if(centerPet_ - 2 >= 0)
			HideToLeft(pets_[centerPet_ - 2].transform);
		
		if(centerPet_ - 1 >= 0)
			MoveToLeft(pets_[centerPet_ - 1].transform);
		
		MoveToCenter(pets_[centerPet_].transform);
		
		if(centerPet_ + 1 < pets_.Count)
			MoveToRight(pets_[centerPet_ + 1].transform);
		
		if(centerPet_ + 2 < pets_.Count)
			HideToRight(pets_[centerPet_ + 2].transform);
		
		StartCoroutine(MenuTransitionEnded());
	}
	
	/// <summary>
	/// Jewel version of RightAvatarButtonCallback.
	/// </summary>
	void RightJewelButtonCallback()
	{
		if(!jewelLeftArrow_.IsEnabled())
			AudioManager.PlaySound(SFX_map_city_nope, false, "SFX");
		
		if(menuStatus_ != MultiplayerMenuScene.MenuStatus.Open) return;
		
		if(centerJewel_ == 0) return;
		
		TouchAura.AuraNOSFX(jewelLeftArrow_.transform.position);
		
		AudioManager.PlaySound(SFX_menu_click, false, "SFX");
		
		centerJewel_--;
		
		selectedJewel_ = jewels_[centerJewel_].itemID;
		
		if(centerJewel_ - 2 >= 0)
			HideToLeft(jewels_[centerJewel_ - 2].transform);
		
		if(centerJewel_ - 1 >= 0)
			MoveToLeft(jewels_[centerJewel_ - 1].transform);
		
		MoveToCenter(jewels_[centerJewel_].transform);
		
		if(centerJewel_ + 1 < jewels_.Count)
			MoveToRight(jewels_[centerJewel_ + 1].transform);
		
		if(centerJewel_ + 2 < jewels_.Count)
			HideToRight(jewels_[centerJewel_ + 2].transform);
		
		StartCoroutine(MenuTransitionEnded());
	}
	
	/// <summary>
	/// Keeps a preview avatar, pet and jewel as children of the avatar button. Each is created once
	/// from the saved ID, then re-initialized only when the saved ID has changed or its animator
	/// controller or sprite is still missing.
	/// </summary>
	public void ShowButtonItems()
	{
		//AVATAR
		
		if(buttonAvatar_ == null)
		{
			buttonAvatar_ = MultiplayerAvatar.AvatarWithType(PlayerData.GetThis().mpAvatarSelected);
			buttonAvatar_.transform.parent = avatarButton_.transform;
		}
		
		// On first creation the controller is null, so this branch always runs and assigns the
		// controller, init and offset.
		if(buttonAvatar_.itemID != PlayerData.GetThis().mpAvatarSelected || buttonAvatar_.GetComponent<Animator>().runtimeAnimatorController == null)
		{
			buttonAvatar_.gameObject.SetActive(true);
			buttonAvatar_.GetComponent<Animator>().runtimeAnimatorController = avatars_animators[PlayerData.GetThis().mpAvatarSelected];
			
			buttonAvatar_.InitAvatarWithType(PlayerData.GetThis().mpAvatarSelected);
			
			// Fixed offsets inside the button place the avatar, pet and jewel side by side.
			buttonAvatar_.transform.localPosition = new Vector3(60, 30, -2);
		}
		
		
		//PET
		
		if(buttonPet_ == null)
		{
			buttonPet_ = MultiplayerPet.MultiplayerPetWithType(PlayerData.GetThis().mpPetSelected);
			buttonPet_.transform.parent = avatarButton_.transform;
		}
		
		if(buttonPet_.itemID != PlayerData.GetThis().mpPetSelected || buttonPet_.GetComponent<Animator>().runtimeAnimatorController == null)
		{
			buttonPet_.gameObject.SetActive(true);
			buttonPet_.GetComponent<Animator>().runtimeAnimatorController = pets_animators[PlayerData.GetThis().mpPetSelected];

			buttonPet_.InitWithType(PlayerData.GetThis().mpPetSelected);
			
			buttonPet_.transform.localPosition = new Vector3(25, -90, -3);
		}
		
		
		//JEWEL
		
		if(buttonJewel_ == null)
		{
			buttonJewel_ = MultiplayerJewel.JewelWithType(PlayerData.GetThis().mpJewelSelected);
			buttonJewel_.transform.parent = avatarButton_.transform;
		}
		
		if(buttonJewel_.itemID != PlayerData.GetThis().mpJewelSelected || buttonJewel_.GetComponent<SpriteRenderer>().sprite == null)
		{
			buttonJewel_.gameObject.SetActive(true);
			buttonJewel_.GetComponent<SpriteRenderer>().sprite = jewels_sprites[PlayerData.GetThis().mpJewelSelected];

			buttonJewel_.InitJewelWithType(PlayerData.GetThis().mpJewelSelected);
			
			buttonJewel_.transform.localPosition = new Vector3(-55, 0, -1);
		}
	}
	
	/// <summary>
	/// Waits out the 0.3 s slot tweens before calling the base handler and refreshing the arrows,
	/// so their state matches the final center.
	/// </summary>
	IEnumerator MenuTransitionEnded()
	{
		yield return new WaitForSeconds(0.3f);
		
		base.MenuTransitionEnded();
		
		UpdateSelectionArrows();
	}
	
	/// <summary>
	/// An arrow is disabled and dimmed to 0.3 alpha when its row's center is at that end; otherwise
	/// it is enabled at full alpha. With a single item in a row, both arrows are disabled. The
	/// 0.001 s duration applies the alpha almost immediately.
	/// </summary>
	public void UpdateSelectionArrows()
	{
		if(centerAvatar_ == 0)
		{
			leftArrow_.Disable(false);
			StartCoroutine(FadeTo.GetThis().Run(leftArrow_.transform, 0.001f, 0.3f));
		}
		else
		{
			leftArrow_.Enable();
			StartCoroutine(FadeTo.GetThis().Run(leftArrow_.transform, 0.001f, 1));
		}
		
		
		if(centerAvatar_ == avatars_.Count - 1)
		{
			rightArrow_.Disable(false);
			StartCoroutine(FadeTo.GetThis().Run(rightArrow_.transform, 0.001f, 0.3f));
		}
		else
		{
			rightArrow_.Enable();
			StartCoroutine(FadeTo.GetThis().Run(rightArrow_.transform, 0.001f, 1));
		}
		
		
		if(centerPet_ == 0)
		{
			petLeftArrow_.Disable(false);
			StartCoroutine(FadeTo.GetThis().Run(petLeftArrow_.transform, 0.001f, 0.3f));
		}
		else
		{
			petLeftArrow_.Enable();
			StartCoroutine(FadeTo.GetThis().Run(petLeftArrow_.transform, 0.001f, 1));
		}
		
		
		if(centerPet_ == pets_.Count - 1)
		{
			petRightArrow_.Disable(false);
			StartCoroutine(FadeTo.GetThis().Run(petRightArrow_.transform, 0.001f, 0.3f));
		}
		else
		{
			petRightArrow_.Enable();
			StartCoroutine(FadeTo.GetThis().Run(petRightArrow_.transform, 0.001f, 1));
		}
		
		
		if(centerJewel_ == 0)
		{
			jewelLeftArrow_.Disable(false);
			StartCoroutine(FadeTo.GetThis().Run(jewelLeftArrow_.transform, 0.001f, 0.3f));
		}
		else
		{
			jewelLeftArrow_.Enable();
			StartCoroutine(FadeTo.GetThis().Run(jewelLeftArrow_.transform, 0.001f, 1));
		}
		
		
		if(centerJewel_ == jewels_.Count - 1)
		{
			jewelRightArrow_.Disable(false);
			StartCoroutine(FadeTo.GetThis().Run(jewelRightArrow_.transform, 0.001f, 0.3f));
		}
		else
		{
			jewelRightArrow_.Enable();
			StartCoroutine(FadeTo.GetThis().Run(jewelRightArrow_.transform, 0.001f, 1));
		}
	}
}
