/// <summary>
/// String Literal Constant Container for Master Texts.
/// </summary>
public static class MasterTextKeys
{
	/// <summary>
	/// Every member is a compile-time const string, so the compiler copies its value into each
	/// place that reads it. An edited value reaches code in another assembly only after that
	/// assembly is rebuilt. A master-text lookup matches on the string, not on the field name.
	/// Renaming a field leaves lookups unchanged, while changing its text points every reader at a
	/// different entry.
	/// </summary>
	public const string k_requiredChars			= "REQUIRED_CHARS";
	/// <summary>
	/// Several features here have a BUTTON_ key and a LABEL_ key side by side, such as BUTTON_STORE
	/// and LABEL_STORE. The prefix is only part of the string, so nothing in this class requires a
	/// pair to be complete.
	/// </summary>
	public const string k_buttonStore			= "BUTTON_STORE";
	public const string k_labelStore			= "LABEL_STORE";
	public const string k_buttonInfo			= "BUTTON_INFO";
	public const string k_labelInfo				= "LABEL_INFO";
	public const string k_buttonMoreApps		= "BUTTON_MORE_APPS";
	public const string k_buttonPrivacyPolicy	= "BUTTON_PRIVACY_POLICY";
	public const string k_buttonPrivacySettings	= "BUTTON_PRIVACY_SETTINGS";
	/// <summary>
	/// The help and credits keys follow the same BUTTON_/LABEL_ split, with the two buttons
	/// declared before their two labels.
	/// </summary>
	public const string k_buttonHelp			= "BUTTON_HELP";
	public const string k_buttonCredits			= "BUTTON_CREDITS";
	public const string k_labelHelp				= "LABEL_HELP";
	public const string k_labelCredits			= "LABEL_CREDITS";
	public const string k_labelPrivacyPolicy	= "LABEL_PRIVACY_POLICY";
	/// <summary>
	/// Store sub-labels share the LABEL_STORE_ prefix. Keys are compared as whole strings, so the
	/// prefix groups them only for a reader.
	/// </summary>
	public const string k_labelStoreRestorePurchase = "LABEL_STORE_RESTORE_PURCHASE";
	public const string k_labelStoreNoAds		= "LABEL_STORE_NO_ADS";
	public const string k_labelStoreDiscount	= "LABEL_STORE_DISCOUNT";
	public const string k_buttonSpookygram		= "BUTTON_SPOOKYGRAM";
	public const string k_labelSpookygram		= "LABEL_SPOOKYGRAM";
	/// <summary>
	/// Tutorial labels use the LABEL_TUTORIAL_ prefix. The age gate has a separate _OK key, so its
	/// confirm text is stored apart from its main text.
	/// </summary>
	public const string k_labelTutorialAgeGate	= "LABEL_TUTORIAL_AGE_GATE";
	public const string k_labelTutorialAgeGateOk = "LABEL_TUTORIAL_AGE_GATE_OK";
	public const string k_labelTutorialMapScreen = "LABEL_TUTORIAL_MAP_SCREEN";
	public const string k_labelTutorialEventReady = "LABEL_TUTORIAL_EVENT_READY";
	public const string k_labelTutorialEventBackground = "LABEL_TUTORIAL_EVENT_BACKGROUND";
	public const string k_labelTutorialEventTakePic = "LABEL_TUTORIAL_EVENT_TAKE_PIC";
	/// <summary>
	/// Numbered picture keys put the number after an underscore; for example,
	/// k_labelTutorialEventPic1 holds LABEL_TUTORIAL_EVENT_PIC_1. Declaring 13 before 2 has no
	/// effect, because each const stands on its own.
	/// </summary>
	public const string k_labelTutorialEventPic1 = "LABEL_TUTORIAL_EVENT_PIC_1";
	public const string k_labelTutorialEventPic13 = "LABEL_TUTORIAL_EVENT_PIC_13";
	public const string k_labelTutorialEventPic2 = "LABEL_TUTORIAL_EVENT_PIC_2";
	public const string k_labelTutorialEventPic3 = "LABEL_TUTORIAL_EVENT_PIC_3";
	public const string k_labelTutorialEventPick = "LABEL_TUTORIAL_EVENT_PICK";
	public const string k_labelTutorialStickers	= "LABEL_TUTORIAL_STICKERS";
	public const string k_labelTutorialEventSubmit	= "LABEL_TUTORIAL_EVENT_SUBMIT";
	public const string k_labelTutorialSpookygramShare = "LABEL_TUTORIAL_SPOOKYGRAM_SHARE";
	public const string k_labelSavedToSpookygram = "LABEL_SAVED_TO_SPOOKYGRAM";
	public const string k_labelSpookygramShare = "LABEL_SPOOKYGRAM_SHARE";
	public const string k_labelSelfieTriggerMouth = "LABEL_SELFIE_TRIGGER_MOUTH";
	public const string k_labelSelfieTriggerEyebrows = "LABEL_SELFIE_TRIGGER_EYEBROWS";
	/// <summary>
	/// Dialog keys come as a TITLE_ and BODY_ pair with a shared suffix, here DELETE_POST. The same
	/// pattern repeats for exit, return to lobby, reset hair, select character and abandon
	/// character. The event prompt pairs TITLE_EVENT with BODY_EVENT_LOCKED, so the suffixes do not
	/// always match.
	/// </summary>
	public const string k_titleDeletePost		= "TITLE_DELETE_POST";
	public const string k_bodyDeletePost		= "BODY_DELETE_POST";
	/// <summary>
	/// POST_LIKES and POST_NUM have no TITLE_, LABEL_ or TEXT_ prefix, unlike most keys in this
	/// class.
	/// </summary>
	public const string k_postLikes				= "POST_LIKES";
	public const string k_postNum				= "POST_NUM";
	public const string k_brandName				= "BRAND_NAME";
	public const string k_buttonForParents		= "BUTTON_FOR_PARENTS";
	public const string k_labelForParents		= "LABEL_FOR_PARENTS";
	/// <summary>
	/// The rate-app prompt has one label, one body text, a now button, a later button and a label
	/// for not showing it again.
	/// </summary>
	public const string k_labelRateApp			= "LABEL_RATE_APP";
	public const string k_textRateApp			= "TEXT_RATE_APP";
	public const string k_buttonRateNow			= "BUTTON_RATE_NOW";
	public const string k_buttonRateLater		= "BUTTON_RATE_LATER";
	public const string k_labelRateDontShow		= "LABEL_RATE_DONT_SHOW";
	/// <summary>
	/// Selfie keys are SELFIE_ followed by a subject in upper case. k_selfieSalonHair and two more
	/// SELFIE_ keys near the end use the same prefix even though they are declared apart from this
	/// block.
	/// </summary>
	public const string k_selfieGlasses			= "SELFIE_GLASSES";
	public const string k_selfieZomboy			= "SELFIE_ZOMBOY";
	public const string k_selfieMagazine		= "SELFIE_MAGAZINE";
	public const string k_selfieGroup			= "SELFIE_GROUP";
	public const string k_selfieUnicorn			= "SELFIE_UNICORN";
	public const string k_selfieDeer			= "SELFIE_DEER";
	public const string k_selfiePeri			= "SELFIE_PERI";
	public const string k_selfieSpider			= "SELFIE_SPIDER";
	public const string k_selfieCat				= "SELFIE_CAT";
	public const string k_selfieZnap			= "SELFIE_ZNAP";
	public const string k_selfieHand			= "SELFIE_HAND";
	/// <summary>
	/// The two share-text keys differ only in their VAR1 and VAR2 suffixes; nothing in this class
	/// chooses between them.
	/// </summary>
	public const string k_textSpookygramShareVar1 = "TEXT_SPOOKYGRAM_SHARE_VAR1";
	public const string k_textSpookygramShareVar2 = "TEXT_SPOOKYGRAM_SHARE_VAR2";
	/// <summary>
	/// Camera and authorization messages for sharing are TEXT_ keys. k_buttonAuthorize is the
	/// matching button key, declared beside them.
	/// </summary>
	public const string k_textSnapchatNoCamera	= "TEXT_SNAPCHAT_NO_CAMERA";
	public const string k_textSnapchatAuthorize	= "TEXT_SNAPCHAT_AUTHORIZE";
	public const string k_textSnapchatRestricted = "TEXT_SNAPCHAT_RESTRICTED";
	public const string k_buttonAuthorize		= "BUTTON_AUTHORIZE";
	public const string k_titleShare			= "TITLE_SHARE";
	public const string k_titleExit				= "TITLE_EXIT";
	public const string k_bodyExit				= "BODY_EXIT";
	public const string k_titleReturnToLobby	= "TITLE_RETURN_TO_LOBBY";
	public const string k_bodyReturnToLobby		= "BODY_RETURN_TO_LOBBY";
	public const string k_buttonEventCollect	= "BUTTON_EVENT_COLLECT";
	public const string k_titleUnlocked			= "TITLE_UNLOCKED";
	/// <summary>
	/// Reward texts follow TEXT_&lt;kind&gt;_REWARD and unlock texts follow
	/// TEXT_&lt;area&gt;_UNLOCK. The kinds and areas are fixed words in each string, not values
	/// built at run time.
	/// </summary>
	public const string k_textItemReward		= "TEXT_ITEM_REWARD";
	public const string k_textToolReward		= "TEXT_TOOL_REWARD";
	public const string k_textSelfieReward		= "TEXT_SELFIE_REWARD";
	public const string k_textStickerReward		= "TEXT_STICKER_REWARD";
	public const string k_textHairUnlock		= "TEXT_HAIR_UNLOCK";
	public const string k_textMakeupUnlock		= "TEXT_MAKEUP_UNLOCK";
	public const string k_textDressupUnlock		= "TEXT_DRESSUP_UNLOCK";
	public const string k_textNailsUnlock		= "TEXT_NAILS_UNLOCK";
	public const string k_textPictureUnlock		= "TEXT_PICTURE_UNLOCK";
	public const string k_textSelfieUnlock		= "TEXT_SELFIE_UNLOCK";
	public const string k_labelTutorialEventCollection	= "LABEL_TUTORIAL_EVENT_COLLECTION";
	/// <summary>
	/// Each of the eight TEXT_CHARACTER_ keys in this block has a twin with _SHORT appended. The
	/// twins are declared in the same order just below.
	/// </summary>
	public const string k_textCharacterFrankie	= "TEXT_CHARACTER_FRANKIE";
	public const string k_textCharacterDracu	= "TEXT_CHARACTER_DRACU";
	public const string k_textCharacterClawdeen	= "TEXT_CHARACTER_CLAWDEEN";
	public const string k_textCharacterCleo		= "TEXT_CHARACTER_CLEO";
	public const string k_textCharacterLagoona	= "TEXT_CHARACTER_LAGOONA";
	public const string k_textCharacterSilvi	= "TEXT_CHARACTER_SILVI";
	public const string k_textCharacterTwyla	= "TEXT_CHARACTER_TWYLA";
	public const string k_textCharacterAri		= "TEXT_CHARACTER_ARI";
	public const string k_textCharacterFrankieShort	= "TEXT_CHARACTER_FRANKIE_SHORT";
	public const string k_textCharacterDracuShort	= "TEXT_CHARACTER_DRACU_SHORT";
	public const string k_textCharacterClawdeenShort	= "TEXT_CHARACTER_CLAWDEEN_SHORT";
	public const string k_textCharacterCleoShort	= "TEXT_CHARACTER_CLEO_SHORT";
	public const string k_textCharacterLagoonaShort	= "TEXT_CHARACTER_LAGOONA_SHORT";
	public const string k_textCharacterSilviShort	= "TEXT_CHARACTER_SILVI_SHORT";
	public const string k_textCharacterTwylaShort	= "TEXT_CHARACTER_TWYLA_SHORT";
	public const string k_textCharacterAriShort = "TEXT_CHARACTER_ARI_SHORT";
	/// <summary>
	/// Store progress keys cover fetching, restoring and purchasing. The outcome keys follow: two
	/// for restoring (complete, failed) and four for purchasing (complete, failed, cancelled, no
	/// pay).
	/// </summary>
	public const string k_textFetchingStoreItems = "TEXT_FETCHING_STORE_ITEMS";
	public const string k_textRestoringStoreItems = "TEXT_RESTORING_STORE_ITEMS";
	public const string k_textPurchasingItem	= "TEXT_PURCHASING_ITEM";
	public const string k_selfieSalonHair		= "SELFIE_SALON_HAIR";
	public const string k_textRestoringItemsComplete = "TEXT_RESTORING_ITEMS_COMPLETE";
	public const string k_textRestoringItemsFailed = "TEXT_RESTORING_ITEMS_FAILED";
	public const string k_textPurchasingItemComplete	= "TEXT_PURCHASING_ITEM_COMPLETE";
	public const string k_textPurchasingItemFailed	= "TEXT_PURCHASING_ITEM_FAILED";
	public const string k_textPurchasingItemCancelled	= "TEXT_PURCHASING_ITEM_CANCELLED";
	public const string k_textPurchasingItemNoPay = "TEXT_PURCHASING_ITEM_NO_PAY";
	public const string k_textStoreDisabled = "TEXT_STORE_DISABLED";
	public const string k_titleSuccess = "TITLE_SUCCESS";
	public const string k_titleFailed = "TITLE_FAILED";
	public const string k_titleResetHair		= "TITLE_RESET_HAIR";
	public const string k_bodyResetHair			= "BODY_RESET_HAIR";
	/// <summary>
	/// The nail keys NAILS_GO_TO_HAND and NAILS_COPY_TO_ALL_NAILS have no TEXT_ or LABEL_ prefix.
	/// </summary>
	public const string k_nailsGoToHand			= "NAILS_GO_TO_HAND";
	public const string k_nailsCopyToAllNails	= "NAILS_COPY_TO_ALL_NAILS";
	/// <summary>
	/// IAP_NAME_ keys exist for seven packs, but IAP_DESC_ keys use a different set of suffixes. A
	/// description key therefore cannot always be found by swapping NAME for DESC in a name key.
	/// </summary>
	public const string k_iapNameFullpack		= "IAP_NAME_FULLPACK";
	public const string k_iapNameAncientspack	= "IAP_NAME_ANCIENTSPACK";
	public const string k_iapNameGhostpack		= "IAP_NAME_GHOSTPACK";
	public const string k_iapNameWolfpack		= "IAP_NAME_WOLFPACK";
	public const string k_iapNameSpringpack		= "IAP_NAME_SPRINGPACK";
	public const string k_iapNameHalloweenpack	= "IAP_NAME_HALLOWEENPACK";
	public const string k_iapNameNoadspack		= "IAP_NAME_NOADSPACK";
	public const string k_iapDescFullpack		= "IAP_DESC_FULLPACK";
	public const string k_labelTutorialEventRewardCollect	= "LABEL_TUTORIAL_EVENT_REWARD_COLLECT";
	public const string k_textFailGeneric		= "TEXT_FAIL_GENERIC";
	public const string k_textShareSuccess		= "TEXT_SHARE_SUCCESS";
	public const string k_textLockEvent			= "TEXT_LOCK_EVENT";
	/// <summary>
	/// These are keys for the camera, photo library and microphone permission texts; here they are
	/// ordinary string constants.
	/// </summary>
	public const string k_iosPermissionCamera	= "IOS_PERMISSION_CAMERA";
	public const string k_iosPermissionPhotos	= "IOS_PERMISSION_PHOTOS";
	public const string k_iosPermissionMic		= "IOS_PERMISSION_MIC";
	public const string k_titleSelectChar		= "TITLE_SELECT_CHAR";
	public const string k_bodySelectChar		= "BODY_SELECT_CHAR";
	public const string k_titleAbandonChar		= "TITLE_ABANDON_CHAR";
	public const string k_bodyAbandonChar		= "BODY_ABANDON_CHAR";
	public const string k_textNoPostsYet		= "TEXT_NO_POSTS_YET";
	/// <summary>
	/// The numbered picture keys continue here, with 12 declared before 10 and 11. Together with
	/// the earlier block, every key from PIC_1 through PIC_13 is present.
	/// </summary>
	public const string k_labelTutorialEventPic4	= "LABEL_TUTORIAL_EVENT_PIC_4";
	public const string k_labelTutorialEventPic5	= "LABEL_TUTORIAL_EVENT_PIC_5";
	public const string k_labelTutorialEventPic6	= "LABEL_TUTORIAL_EVENT_PIC_6";
	public const string k_labelTutorialEventPic7	= "LABEL_TUTORIAL_EVENT_PIC_7";
	public const string k_labelTutorialEventPic8	= "LABEL_TUTORIAL_EVENT_PIC_8";
	public const string k_labelTutorialEventPic9	= "LABEL_TUTORIAL_EVENT_PIC_9";
	public const string k_labelTutorialEventPic12	= "LABEL_TUTORIAL_EVENT_PIC_12";
	public const string k_labelTutorialEventPic10	= "LABEL_TUTORIAL_EVENT_PIC_10";
	public const string k_labelTutorialEventPic11	= "LABEL_TUTORIAL_EVENT_PIC_11";
	/// <summary>
	/// Tutorial step texts use TEXT_TUTORIAL_, separate from the LABEL_TUTORIAL_ keys above; a key
	/// with one prefix never equals a key with the other.
	/// </summary>
	public const string k_textTutorialOpenbox	= "TEXT_TUTORIAL_OPENBOX";
	public const string k_textTutorialSelectChar	= "TEXT_TUTORIAL_SELECT_CHAR";
	public const string k_textTutorialNextLoop	= "TEXT_TUTORIAL_NEXT_LOOP";
	public const string k_textTutorialWelcome	= "TEXT_TUTORIAL_WELCOME";
	public const string k_textTutorialReminderTools = "TEXT_TUTORIAL_REMINDER_TOOLS";
	public const string k_textTutorialSceneComplete	= "TEXT_TUTORIAL_SCENE_COMPLETE";
	public const string k_textTutorialSelfie	= "TEXT_TUTORIAL_SELFIE";
	public const string k_textTutorialTrySelfie	= "TEXT_TUTORIAL_TRY_SELFIE";
	public const string k_textTutorialOpenboxFirstTime = "TEXT_TUTORIAL_OPENBOX_FIRST_TIME";
	public const string k_textTutorialNailsSelectNail	= "TEXT_TUTORIAL_NAILS_SELECT_NAIL";
	public const string k_textTutorialNailsCopyToAll = "TEXT_TUTORIAL_NAILS_COPY_TO_ALL";
	public const string k_textTutorialHandRingSelect = "TEXT_TUTORIAL_HAND_RING_SELECT";
	public const string k_textTutorialHandRingDrag = "TEXT_TUTORIAL_HAND_RING_DRAG";
	public const string k_textTutorialDressup	= "TEXT_TUTORIAL_DRESSUP";
	public const string k_textTutorialDressupDresses = "TEXT_TUTORIAL_DRESSUP_DRESSES";
	public const string k_textTutorialDressupShoes = "TEXT_TUTORIAL_DRESSUP_SHOES";
	public const string k_textTutorialDressupOthers = "TEXT_TUTORIAL_DRESSUP_OTHERS";
	public const string k_textTutorialMakeup = "TEXT_TUTORIAL_MAKEUP";
	public const string k_textTutorialEnd = "TEXT_TUTORIAL_END";
	/// <summary>
	/// The expansion-file keys cover a downloading message, a missing-permission error and a
	/// permission-request label.
	/// </summary>
	public const string k_textGoogleObbDownloading = "TEXT_GOOGLE_OBB_DOWNLOADING";
	public const string k_textGoogleObbErrorNoPermission = "TEXT_GOOGLE_OBB_ERROR_NO_PERMISSION";
	public const string k_textStoreInitFailed	= "TEXT_STORE_INIT_FAILED";
	public const string k_labelGoogleObbRequestPerm	= "LABEL_GOOGLE_OBB_REQUEST_PERM";
	public const string k_titleEvent			= "TITLE_EVENT";
	public const string k_bodyEventLocked		= "BODY_EVENT_LOCKED";
	public const string k_buttonGoto			= "BUTTON_GOTO";
	/// <summary>
	/// The share link and share hashtag each have their own TEXT_SHARE_ key.
	/// </summary>
	public const string k_textShareLink			= "TEXT_SHARE_LINK";
	public const string k_textShareHashtag		= "TEXT_SHARE_HASHTAG";
	public const string k_selfieRudolph			= "SELFIE_RUDOLPH";
	public const string k_selfieAbbey			= "SELFIE_ABBEY";
	/// <summary>
	/// Promo keys start with a title, discount, prompt and buy and dismiss buttons, then per-pack
	/// PROMO_DESC_ keys. Most pack suffixes also appear among the IAP_DESC_ keys; for example,
	/// PROMO_DESC_CHARACTERPACK1 matches IAP_DESC_CHARACTERPACK1.
	/// </summary>
	public const string k_promoTitle			= "PROMO_TITLE";
	public const string k_promoDescFullpack		= "PROMO_DESC_FULLPACK";
	public const string k_promoDiscount			= "PROMO_DISCOUNT";
	public const string k_promoPrompt			= "PROMO_PROMPT";
	public const string k_promoButtonBuy		= "PROMO_BUTTON_BUY";
	public const string k_promoButtonDismiss	= "PROMO_BUTTON_DISMISS";
	public const string k_promoDescCharacterpack1 = "PROMO_DESC_CHARACTERPACK1";
	public const string k_promoDescCharacterpack2 = "PROMO_DESC_CHARACTERPACK2";
	public const string k_promoDescCharacterpack3 = "PROMO_DESC_CHARACTERPACK3";
	/// <summary>
	/// Field names write Pack with a capital, as in k_promoDescSpringPack, but the value is
	/// PROMO_DESC_SPRINGPACK without an underscore. The value cannot be rebuilt by splitting the
	/// field name at its capitals.
	/// </summary>
	public const string k_promoDescSpringPack = "PROMO_DESC_SPRINGPACK";
	public const string k_promoDescHalloweenPack	= "PROMO_DESC_HALLOWEENPACK";
	public const string k_promoDescNoadspack	= "PROMO_DESC_NOADSPACK";
	public const string k_iapDescCharacterpack1 = "IAP_DESC_CHARACTERPACK1";
	public const string k_iapDescCharacterpack2 = "IAP_DESC_CHARACTERPACK2";
	public const string k_iapDescCharacterpack3 = "IAP_DESC_CHARACTERPACK3";
	public const string k_iapDescSpringPack		= "IAP_DESC_SPRINGPACK";
	public const string k_iapDescHalloweenPack	= "IAP_DESC_HALLOWEENPACK";
	/// <summary>
	/// IAP_DESC_HALLOWEENOFFER uses an OFFER suffix rather than PACK and has no PROMO_DESC_
	/// counterpart in this class.
	/// </summary>
	public const string k_iapDescHalloweenOffer	= "IAP_DESC_HALLOWEENOFFER";
}
