/*
 * Holds the static catalogue of in-app purchase packs and the rules built on top of it.
 * k_packToLocks maps each internal product id to the names it unlocks. A name that is itself a key
 * of that table is a nested pack, such as a sale id listing its base pack or the full pack listing
 * the character, seasonal and no-ads packs. The other tables map the same ids to image keys, text
 * keys and per-store product ids. PriorityFilterSort merges each sale/base pair into whichever is
 * cheaper and orders the result, IsAvailableToPurchase walks the nesting upward through containing
 * packs, and FindLockedLocks walks it downward, asking LockBank which names are still locked. A
 * sale id is the base id plus "_sale", and every price helper compares a sale product against its
 * base inside the same product array.
 */
using System.Collections.Generic;
using System.Linq;
using static IAPService;
using LordeRix;
using UnityEngine;
using System;

/// <summary>
/// All members are static, and none of the methods here add to or remove from the tables, so their
/// contents are fixed by the initialisers below and every method reads the same data.
/// </summary>
public static class IAPUtils
{
    // This value is used as a memory checkbox. If we increase this number, it means we want to 
    // have user to see the pack he has a change to buy with this increase
    public const int k_packVersion = 201811081;

    // Maps pack product ids to their respective locks
    public static readonly Dictionary<string, string[]> k_packToLocks = new Dictionary<string, string[]>
    {
        {
            "com.elvetra.spook.fullpack_sale",
            new[]
            {
                "com.elvetra.spook.fullpack"
            }
        },        
        {
            "com.elvetra.spook.fullpack",
            new[]
            {
                "com.elvetra.spook.noadspack"
	            , "com.elvetra.spook.characterpack1"
                , "com.elvetra.spook.characterpack2"
                , "com.elvetra.spook.characterpack3"
                , "com.norsano.monsterhigh.springbreakpack"
                , "com.norsano.monsterhigh.halloweenpack"
	            , "summer_shoes_02", "summer_shoes_03"
                , "summer_top_02", "summer_top_03"
                , "HairColour_HairSummerGreen", "HairColour_HairSummerOrange"
                , "summer_hair_access02", "summer_hair_access03"
                , "pattern_xmas_01", "pattern_xmas_02"
                , "xmas_hair_ access1", "xmas_hair_ access2"
                , "xmas_ring_3", "xmas_ring_2"
            }
        },
        {
            "com.elvetra.spook.characterpack1_sale",
            new[]
            {
                "com.elvetra.spook.characterpack1"
            }
        },
        {
            "com.elvetra.spook.characterpack1",
            new[]
            {
                "draculaura"
                , "cleo"
                , "dracu_elec_bat"
                , "cleo_diamond_tiara"
                , "HairColour_LightBlue"
                , "cleo_shadow"
                , "clawdeen_ele_shadow"
                , "frankie_ele_shadow"
                , "ari_elec_lash"
                , "cleo_lash"
                , "draculaura_lash"
                , "BrowsDraculaura"
                , "neon_eyeliner"
                , "LipsCleo"
                , "lightning_lips"
                , "cleo_contacts"
                , "draculaura_contacts"
                , "spider_contacts"
                , "ui_cup_cake"
                , "ui_pink_heart"
                , "ui_pop"
                , "ui_roller"
                , "ring_bug"
                , "ring_crown"
                , "NailsGold"
                , "NailsRedBrown"
                , "pattern_diamond"
                , "pattern_heart_bone"
                , "pattern_slime"
                , "nail_stickers_skullsticker"
                , "draculaura_top_pink_28"
                , "draculaura_top_pink_28_variation"
                , "cleo_top_green_16"
                , "cleo_top_green_16_variation"
                , "cleo_trousers_green_16"
                , "cleo_trousers_green_16_variation"
                , "draculaura_skirt_26_variation"
                , "draculaura_elec_01"
                , "draculaura_dress_black_13_variation"
                , "catty_dress_pink"
                , "catty_dress_pink_variation"
                , "draculaura_shoes_10"
                , "draculaura_shoes_10_variation"
                , "cleo_shoes_blue_18"
                , "cleo_shoes_blue_18_variation"
                , "cleo_sock_snake_27"
                , "cleo_sock_snake_27_variation"
                , "jewel_choker"
                , "earrings8"
                , "earrings15"
                , "earrings16"
                , "Spookygram_Heart02", "Spookygram_Lightning03", "Selfie_Cleo", "Selfie_Dracu", "Selfie_Znap"
                // Second update, as you open packs you should receive the rest
                , "dracu_madame_hat"
                , "cleo_shadow_a"
                , "draculaura_elec_lash"
                , "draculaura_contacts_a"
                , "draculaura_top_red_hearts_26"
                , "draculaura_top_red_hearts_26_variation"
                , "draculaura_top_beach_23"
                , "draculaura_top_beach_23_variation"
                , "cleo_trousers_bandages_17"
                , "cleo_trousers_bandages_17_variation"
                , "draculaura_elec_01_variation"
                , "cleo_elec_03"
                , "draculaura_dress_black_13"
                , "cleo_shoes_slippers_04_variation"
                , "draculaura_shoes_elec_11"
                , "draculaura_shoes_elec_11_variations"
                , "cleo_boots_elec_19_variation"

                , "dracu_beach_hat"
                , "cleo_sunglasses"
                , "dracu_skull_pin"
                                
                // Third update in Fashion it feels like ENDLESS room to change hairstyle
                , "HairColour_Purple"
                , "black_oldschool"
                , "frankie_elec_lash"
                , "web_lash"
                , "BrowsBlack"
                , "egypt_eyeliner"
                , "LipsRed"
                , "rainbow_lips"
                , "bat_contacts"
                , "heart_contacts"
                , "skull_contacts_a"
                , "spider_contacts_a"
                , "ui_cake"
                , "ring_thin_skull"
                , "NailsWhite"
                , "pattern_planes"
                , "nail_stickers_chain"
                , "nail_accessories_bow"
                // new outfits
                , "skelita_top_black_gold_27_variation"
                , "skelita_skirt_21_variation"
                // contest error
                , "stud_choker"
                , "earrings33"
                , "HairColour_Black"
                , "pyramid_eyeliner"
                , "ring_diamond1"
                , "ui_diamond_01"
            }
        },
        {
            "com.elvetra.spook.characterpack2_sale",
            new[]
            {
                "com.elvetra.spook.characterpack2"
            }
        },
        {
            "com.elvetra.spook.characterpack2",
            new[]
            {
                "ari"
                , "twyla"
                , "lagoona_flower_pin"
                , "clawdeen_sunglasses"
                , "HairColour_Dark Green"
                , "twyla_shadow"
                , "clawdeen_elec_lash"
                , "twyla_lash"
                , "BrowsAri"
                , "LipsTwyla"
                , "clawdeen_lips"
                , "triangle_lips"
                , "diamond_lips"
                , "twyla_contacts"
                , "bolt_contacts_a"
                , "kala_contacts"
                , "spectra_contacts_a"
                , "ui_bottle"
                , "ui_pumpkin"
                , "ui_rolling"
                , "ui_ticket"
                , "ring_loops"
                , "ring_pearl_twirl"
                , "ring_stripes"
                , "NailsCyan"
                , "pattern_claw_elec"
                , "pattern_red_bolt"
                , "nail_accessories_amethyst"
                , "twyla_top_blue_18"
                , "twyla_skirt_24"
                , "robecca_skirt_30_variation"
                , "twyla_elec_06"
                , "ari_dress_long_11_variation"
                , "ari_shoes_pink_06"
                , "twyla_shoes_blue_08"
                , "twyla_shoes_blue_08_variation"
                , "ghoulia_boots_22"
                , "ivy_sock_green_34_variation"
                , "socks_drac_gory_32_variation"
                , "earrings23"
                , "earrings31"
                , "earrings30"
                , "earrings34"
                , "Spookygram_Lightning01", "Spookygram_Splat", "Selfie_Twyla", "Selfie_Unicorn"
                // New updates
                , "amythest_necklace"
                , "ari_elec_04"
                , "twyla_shoes_elec_05"
                , "twyla_shoes_elec_05_variation"
                , "ari_boots_elec_20"
                , "ari_boots_elec_20_variation"
                , "ari_shadow"
                , "BrowsTwyla"
                , "twyla_top_blue_18_variation"
                , "twyla_skirt_24_variation"
	            , "frankie_extra"
                // It's final bitch party, add them all
                , "HairColour_Green"
                , "spectra_shadow"
                , "moanica_shadow"
                , "lagoona_elec_lash"
                , "steps_lash"
                , "night_eyeliner"
                , "spider_eyeliner"
                , "LipsBlue"
                , "LipsTeal"
                , "bluefrac_lips"
                , "darkswirl_lips"
                , "wave_lips"
                , "moanica_contacts"
                , "abbey_contacts_a"
                , "bolt_contacts"
                , "kala_contacts_a"
                , "moanica_contacts_a"
                , "ui_bolt", "ui_bones", "ui_book", "ui_fish_island", "ui_glasses", "ui_glasses_01", "ui_glove", "ui_heart_02", "ui_knife_fork"
                , "ring_frankie_hex"
                , "ring_frankie_screw1"
                , "ring_lagoona_octo"
                , "ring_pearl"
                , "NailsPurple"
                , "NailsBlue"
                , "pattern_mountain_star"
                , "pattern_frankie_stitch"
                , "pattern_necklace"
                , "nail_stickers_dot_green"
                , "nail_accessories_rhinestone"
                // runway outfits
                , "frankie_trousers_blue_19_variation"
                , "lagoona_elec_02_variation"
                , "lagoona_dress_long_10"
                // contests error
                , "beetle_necklace"
                , "metalring_necklace1"
                , "gold_choker2"
                , "earrings7", "earrings13", "earrings19", "earrings21"
                , "Spookygram_Lightning02", "Spookygram_Logo"
                , "frankie_elec_crown"
                , "lagoona_shadow_a"
                , "NailsDarkGreen"
                , "kjersti_socks_green_26_variation"
                , "earrings29"
            }
        },
        {
            "com.elvetra.spook.characterpack3_sale",
            new[]
            {
                "com.elvetra.spook.characterpack3"
            }
        },
        {
            "com.elvetra.spook.characterpack3",
            new[]
            {
                "silvi"
                , "clawdeen"
                , "silvi_elec_black_crown"
                , "clawdeen_headband"
                , "clawdeen_elec_moon"
                , "HairColour_JoeYellow"
                , "HairColour_Blue"
                , "clawdeen_shadow"
                , "silvi_shadow"
                , "silvi_lash"
                , "twyla_elec_lash"
                , "BrowsClawdeen"
                , "leafs_eyeliner"
                , "triangles_eyeliner"
                , "electric_eyeliner"
                , "LipsSilvi"
                , "pointy_lips"
                , "web_lips"
                , "silvi_contacts"
                , "lagoona_contacts_a"
                , "toralei_contacts"
                , "toralei_contacts_a"
                , "twyla_contacts_a"
                , "ui_heart", "ui_heart_bubbles", "ui_plate", "ui_purple_heart", "ui_skull"
                , "ring_frankie_screw2"
                , "ring_hex_elec"
                , "ring_small_pearls"
                , "NailsYellow"
                , "pattern_purple_skull"
                , "pattern_claw"
                , "pattern_waves"
                , "shape_square"
                , "nail_stickers_heart"
                , "nail_accessories_skull"
                , "clawdeen_top_black_19"
                , "clawdeen_top_black_19_variation"
                , "clawdeen_trousers_purple_18"
                , "gilda_trousers_brown_20"
                , "operetta_trousers_jean_23_variation"
                , "silvi_dress_long_12"
                , "silvi_dress_long_12_variation"
                , "clawdeen_shoes_brown_02"
                , "clawdeen_shoes_brown_02_variation"
                , "clawdeen_boots_13"
                , "silvi_shoes_24_variation"
                , "socks_net_white_30_variation"
                , "zip_choker1"
                , "moon_necklace"
                , "earrings6", "earrings28"
                , "Spookygram_Stitches", "Selfie_Clawdeen", "Selfie_Silvi", "Selfie_Isi"
                , "silvi_elec_lash"
                , "ring_clawdeen_diamond"
                , "clawdeen_top_red_blue_17"
                , "clawdeen_top_red_blue_17_variation"
                , "clawdeen_shorts_27"
                , "clawdeen_shorts_27_variation"
                , "clawdeen_elec_05"
                , "clawdeen_elec_05_variation"
                , "clawdeen_dress_purple_15"
                , "clawdeens_shoes_gold_03"
                , "clawdeens_shoes_gold_03_variation"
                , "clawdeen_boots_13_variation"
                , "silvi_shoes_24"
                , "clawdeen_socks_purple_28_variation"
                // close up
                , "HairColour_Brown"
                , "purrsephone_shadow"
                , "catty_shadow_a"
                , "BrowsLightBlonde"
                , "linework_lips"
                , "stars_lips"
                , "fusion_lips"
                , "purrsephone_contacts"
                , "catty_contacts"
                , "ui_camera", "ui_claw_logo", "ui_cross_bones", "ui_lipstick"
                , "ring_black"
                , "ring_bolt_elec"
                , "NailsMagenta"
                , "pattern_flowers"
                , "pattern_ladybird"
                , "pattern_strawberry"
                , "pattern_bolt"
                , "nail_stickers_dot_purple"
                // outfits
                , "gilda_trousers_brown_20_variation"
                , "kjersti_socks_green_26"
                , "socks_frankie_square_32"
                // closet rush
                , "gold_choker1"
                , "earrings24", "earrings26"
                , "Spookygram_Pumpkin"
                // missed
                , "lagoona_elec_starfish"
                , "flower_eyeliner"
                , "shape_almond"
                , "ui_bottle_01"
                , "socks_white_29_variation"
            }
        },
        {
            "com.norsano.monsterhigh.springspecialoffer",
            new[]
            {
                "com.norsano.monsterhigh.springbreakpack"
            }
        },        
        {
            "com.norsano.monsterhigh.springbreakpack",
            new[]
            {
                "egypt_shoes"
                , "himalayan_socks"
                , "Egypth_hair_access"
                , "egypt_lips"
                , "himalayan_shadow"
                , "australian_eyeliner"
                , "pattern_bolt_him"
                , "aut_nail_sticker"
                // close up
                , "HairColour_HairPurpleHimalaya"
                , "australian_shoes"
                , "egypt_socks"
                , "egypt_bot"
                , "australian_top"
                , "himalayan_necklaces"
                , "HairColour_HairBlondeAustralia"
                , "Himalayan_hair_access"
                , "himalayan_lips"
                , "australian_shadow"
                , "egypt_eyeliner_01"
                , "egy_nail_sticker"
                , "pattern_bolt_egy"
            }
        },
        {
            "com.norsano.monsterhigh.halloweenspecialoffer",
            new[]
            {
                "com.norsano.monsterhigh.halloweenpack"
            }
        },
        {
            "com.norsano.monsterhigh.halloweenpack",
            new[]
            {
                "halloween_dress_01"
                , "halloween_shoe_01"
                , "halloween_dress_long_03"
                , "halloween_top_03"
                , "halloween_necklace_02"
                , "halloween_dress_01"
                , "pattern_haloween_01"
                , "halloween_hair_ access02"

                , "halloween_shoe_03"
                , "halloween_skirt_02"
                , "halloween_top_02"
                , "halloween_necklace_01"
                , "halloween_dress_02"
                , "pattern_haloween_02"
                , "halloween_ring03"
                , "halloween_ring02"
                , "halloween_hair_ access01"

            }
        },
        // it is always last so that things would overwrite it.
        {
            "com.elvetra.spook.noadspack_sale",
            new[]
            {
                "com.elvetra.spook.noadspack"
            }
        },
        {
            "com.elvetra.spook.noadspack",
            new[]
            {
                "BannerAdFree"
                , "LocationAdFree"
	            // new festive outfits
                , "summer_shoes_02"
                , "summer_top_02"
                , "HairColour_HairSummerOrange"
                , "summer_hair_access02"
                // close up
                , "australian_shoes"
                , "egypt_socks"
                , "egypt_bot"
                , "australian_top"
                , "himalayan_necklaces"
                , "HairColour_HairBlondeAustralia"
                , "Himalayan_hair_access"
                , "himalayan_lips"
                , "australian_shadow"
                , "egypt_eyeliner_01"
                , "egy_nail_sticker"
                , "pattern_bolt_egy"
                // runway
                , "dracu_madame_hat"
                , "frankie_extra"
                , "HairColour_Brown"
                , "HairColour_Green"
                , "HairColour_Purple"

                , "purrsephone_shadow"
                , "spectra_shadow"
                , "moanica_shadow"
                , "catty_shadow_a"
                , "cleo_shadow_a"
                , "black_oldschool"
                , "draculaura_elec_lash"
                , "frankie_elec_lash"
                , "lagoona_elec_lash"
                , "silvi_elec_lash"
                , "steps_lash"
                , "web_lash"
                , "BrowsLightBlonde"
                , "BrowsBlack"
                , "egypt_eyeliner"
                , "night_eyeliner"
                , "spider_eyeliner"
                , "LipsRed"
                , "LipsBlue"
                , "LipsTeal"
                , "linework_lips"
                , "rainbow_lips"
                , "bluefrac_lips"
                , "darkswirl_lips"
                , "stars_lips"
                , "fusion_lips"
                , "wave_lips"
                , "moanica_contacts"
                , "purrsephone_contacts"
                , "abbey_contacts_a"
                , "bat_contacts"
                , "bolt_contacts"
                , "catty_contacts"
                , "draculaura_contacts_a"
                , "heart_contacts"
                , "kala_contacts_a"
                , "moanica_contacts_a"
                , "skull_contacts_a"
                , "spider_contacts_a"
                , "ui_bolt"
                , "ui_bones"
                , "ui_book"
                , "ui_bottle_01"
                , "ui_cake"
                , "ui_camera"
                , "ui_claw_logo"
                , "ui_cross_bones"
                , "ui_diamond_01"
                , "ui_fish_island"
                , "ui_glasses"
                , "ui_glasses_01"
                , "ui_glove"
                , "ui_heart_02"
                , "ui_knife_fork"
                , "ui_lipstick"
                , "ring_black"
                , "ring_bolt_elec"
                , "ring_clawdeen_diamond"
                , "ring_diamond1"
                , "ring_frankie_hex"
                , "ring_frankie_screw1"
                , "ring_lagoona_octo"
                , "ring_pearl"
                , "ring_thin_skull"
                , "NailsWhite"
                , "NailsMagenta"
                , "NailsPurple"
                , "NailsBlue"
                , "pattern_flowers"
                , "pattern_mountain_star"
                , "pattern_frankie_stitch"
                , "pattern_necklace"
                , "pattern_ladybird"
                , "pattern_strawberry"
                , "pattern_planes"
                , "pattern_bolt"
                , "nail_stickers_chain"
                , "nail_stickers_dot_green"
                , "nail_stickers_dot_purple"
                , "nail_accessories_bow"
                , "nail_accessories_rhinestone"
                , "draculaura_top_red_hearts_26"
                , "draculaura_top_red_hearts_26_variation"
                , "skelita_top_black_gold_27_variation"
                , "clawdeen_top_red_blue_17"
                , "clawdeen_top_red_blue_17_variation"
                , "draculaura_top_beach_23"
                , "draculaura_top_beach_23_variation"
                , "clawdeen_shorts_27"
                , "clawdeen_shorts_27_variation"
                , "cleo_trousers_bandages_17"
                , "cleo_trousers_bandages_17_variation"
                , "frankie_trousers_blue_19_variation"
                , "gilda_trousers_brown_20_variation"
                , "skelita_skirt_21_variation"
                , "draculaura_elec_01_variation"
                , "lagoona_elec_02_variation"
                , "cleo_elec_03"
                , "ari_elec_04"
                , "clawdeen_elec_05"
                , "clawdeen_elec_05_variation"
                , "lagoona_dress_long_10"
                , "draculaura_dress_black_13"
                , "clawdeen_dress_purple_15"
                , "clawdeens_shoes_gold_03"
                , "clawdeens_shoes_gold_03_variation"
                , "cleo_shoes_slippers_04_variation"
                , "twyla_shoes_elec_05"
                , "twyla_shoes_elec_05_variation"
                , "draculaura_shoes_elec_11"
                , "draculaura_shoes_elec_11_variations"
                , "clawdeen_boots_13_variation"
                , "cleo_boots_elec_19_variation"
                , "ari_boots_elec_20"
                , "ari_boots_elec_20_variation"
                , "kjersti_socks_green_26"
                , "socks_white_29_variation"
                , "socks_frankie_square_32"
                , "gold_choker1"
                , "beetle_necklace"
                , "stud_choker"
                , "metalring_necklace1"
                , "gold_choker2"
                , "earrings7"
                , "earrings13"
                , "earrings19"
                , "earrings21"
                , "earrings24"
                , "earrings26"
                , "earrings33"
                , "Spookygram_Lightning02"
                , "Spookygram_Logo"
                , "Spookygram_Pumpkin"
                , "lagoona_elec_starfish"
                , "dracu_beach_hat"
                , "frankie_elec_crown"
                , "cleo_sunglasses"
                , "dracu_skull_pin"
                , "HairColour_Black"
                , "lagoona_shadow_a"
                , "ari_shadow"
                , "flower_eyeliner"
                , "pyramid_eyeliner"
                , "BrowsTwyla"
                , "NailsDarkGreen"
                , "twyla_top_blue_18_variation"
                , "silvi_shoes_24"
                , "kjersti_socks_green_26_variation"
                , "clawdeen_socks_purple_28_variation"
                , "twyla_skirt_24_variation"
                , "shape_almond"
                , "earrings29"
                , "Selfie_Znap"
                , "Selfie_Unicorn"
                , "Selfie_Isi"
                , "halloween_shoe_03"
                , "halloween_skirt_02"
                , "halloween_top_02"
                , "halloween_necklace_01"
                , "halloween_dress_02"
                , "pattern_haloween_02"
                , "halloween_ring02"
                , "halloween_hair_ access01"
                , "xmas_ring_2"
                , "pattern_xmas_02"
                , "xmas_hair_ access2"
            }
        },
    };

    // maps live ones to images, imTired
    public static readonly Dictionary<string, string> k_packToImageKey = new Dictionary<string, string>
    {
        {"com.elvetra.spook.fullpack", "Everything_Pack4"},
        {"com.elvetra.spook.characterpack1", "Ancients_Pack1"},
        {"com.elvetra.spook.characterpack2", "Ghost_Pack2"},
        {"com.elvetra.spook.characterpack3", "Wolf_Pack3"},
        {"com.norsano.monsterhigh.springbreakpack", "Spring_break_pack"},
        {"com.norsano.monsterhigh.halloweenpack", "Halloween_Pack"},
        {"com.elvetra.spook.noadspack", string.Empty},

        {"com.elvetra.spook.fullpack_sale", "Everything_Pack4"},
        {"com.elvetra.spook.characterpack1_sale", "Ancients_Pack1"},
        {"com.elvetra.spook.characterpack2_sale", "Ghost_Pack2"},
        {"com.elvetra.spook.characterpack3_sale", "Wolf_Pack3"},
        {"com.norsano.monsterhigh.springspecialoffer", "Spring_break_pack"},
        {"com.norsano.monsterhigh.halloweenspecialoffer", "Halloween_Pack"},
        {"com.elvetra.spook.noadspack_sale", string.Empty},
    };

    /// <summary>
    /// Text keys for pack names. Each sale id shares its base pack's key, so a sale and its base
    /// show the same name; only the description tables tell them apart.
    /// </summary>
    public static readonly Dictionary<string, string> k_packToTextNameKey = new Dictionary<string, string>
    {
        {"com.elvetra.spook.fullpack", "IAP_NAME_FULLPACK"},
        {"com.elvetra.spook.characterpack1", "IAP_NAME_ANCIENTSPACK"},
        {"com.norsano.monsterhigh.springbreakpack", "IAP_NAME_SPRINGPACK"},
        {"com.norsano.monsterhigh.halloweenpack", "IAP_NAME_HALLOWEENPACK"},
        {"com.elvetra.spook.characterpack2", "IAP_NAME_GHOSTPACK"},
        {"com.elvetra.spook.characterpack3", "IAP_NAME_WOLFPACK"},
        {"com.elvetra.spook.noadspack", "IAP_NAME_NOADSPACK"},

        {"com.elvetra.spook.fullpack_sale", "IAP_NAME_FULLPACK"},
        {"com.elvetra.spook.characterpack1_sale", "IAP_NAME_ANCIENTSPACK"},
        {"com.elvetra.spook.characterpack2_sale", "IAP_NAME_GHOSTPACK"},
        {"com.elvetra.spook.characterpack3_sale", "IAP_NAME_WOLFPACK"},
        {"com.norsano.monsterhigh.springspecialoffer", "IAP_NAME_SPRINGPACK"},
        {"com.norsano.monsterhigh.halloweenspecialoffer", "IAP_NAME_HALLOWEENPACK"},
        {"com.elvetra.spook.noadspack_sale", "IAP_NAME_NOADSPACK"},
    };

    /// <summary>
    /// Text keys for pack descriptions, again shared between each sale id and its base. Both no-ads
    /// ids map to an empty string rather than being left out, so a lookup by those ids finds an
    /// entry.
    /// </summary>
    public static readonly Dictionary<string, string> k_packToTextDescKey = new Dictionary<string, string>
    {
        {"com.elvetra.spook.fullpack", "IAP_DESC_FULLPACK"},
        {"com.elvetra.spook.characterpack1", "IAP_DESC_CHARACTERPACK1"},
        {"com.elvetra.spook.characterpack2", "IAP_DESC_CHARACTERPACK2"},
        {"com.elvetra.spook.characterpack3", "IAP_DESC_CHARACTERPACK3"},
        {"com.norsano.monsterhigh.springbreakpack", "IAP_DESC_SPRINGPACK"},
        {"com.norsano.monsterhigh.halloweenpack", "IAP_DESC_HALLOWEENPACK"},
        {"com.elvetra.spook.noadspack", string.Empty},
            
        {"com.elvetra.spook.fullpack_sale", "IAP_DESC_FULLPACK"},
        {"com.elvetra.spook.characterpack1_sale", "IAP_DESC_CHARACTERPACK1"},
        {"com.elvetra.spook.characterpack2_sale", "IAP_DESC_CHARACTERPACK2"},
        {"com.elvetra.spook.characterpack3_sale", "IAP_DESC_CHARACTERPACK3"},
        {"com.norsano.monsterhigh.springspecialoffer", "IAP_DESC_SPRINGPACK"},
        {"com.norsano.monsterhigh.halloweenspecialoffer", "IAP_DESC_HALLOWEENPACK"},
        {"com.elvetra.spook.noadspack_sale", string.Empty},
    };

    /// <summary>
    /// Extra description keys for sale offers. Every base id maps to an empty string and every sale
    /// or special-offer id maps to its own promo key, so a non-empty value here marks the product
    /// as a discounted offer.
    /// </summary>
    public static readonly Dictionary<string, string> k_packToSalesTextDescKey = new Dictionary<string, string>
    {
        {"com.elvetra.spook.fullpack", string.Empty},
        {"com.elvetra.spook.characterpack1", string.Empty},
        {"com.elvetra.spook.characterpack2", string.Empty},
        {"com.elvetra.spook.characterpack3", string.Empty},
        {"com.norsano.monsterhigh.springbreakpack", string.Empty},
        {"com.norsano.monsterhigh.halloweenpack", string.Empty},
        {"com.elvetra.spook.noadspack", string.Empty},
        
        {"com.elvetra.spook.fullpack_sale", "PROMO_DESC_FULLPACK"},
        {"com.elvetra.spook.characterpack1_sale", "PROMO_DESC_CHARACTERPACK1"},
        {"com.elvetra.spook.characterpack2_sale", "PROMO_DESC_CHARACTERPACK2"},
        {"com.elvetra.spook.characterpack3_sale", "PROMO_DESC_CHARACTERPACK2"},
        {"com.norsano.monsterhigh.springspecialoffer", "PROMO_DESC_SPRINGPACK"},
        {"com.norsano.monsterhigh.halloweenspecialoffer", "IAP_DESC_HALLOWEENOFFER"},
        {"com.elvetra.spook.noadspack_sale", "PROMO_DESC_NOADSPACK"},
    };
    
    /// <summary>
    /// Maps internal ids to the product ids used on the iOS store, covering the base packs and most
    /// of their sale or special-offer counterparts.
    /// </summary>
    public static readonly Dictionary<string, string> k_packToTabTaleiOS = new Dictionary<string, string>
    {
        {"com.elvetra.spook.fullpack", "com.norsano.monsterhigh.fullversion"},
        {"com.elvetra.spook.characterpack1", "com.norsano.monsterhigh.packone"},
        {"com.elvetra.spook.characterpack2", "com.norsano.monsterhigh.packtwo"},
        {"com.elvetra.spook.characterpack3", "com.norsano.monsterhigh.packthree"},
        {"com.norsano.monsterhigh.springbreakpack", "com.norsano.monsterhigh.springbreakpack"},
        {"com.norsano.monsterhigh.halloweenpack", "com.norsano.monsterhigh.halloweenpack"},
        {"com.elvetra.spook.noadspack", "com.norsano.monsterhigh.noads"},
            
        {"com.elvetra.spook.fullpack_sale", "com.norsano.monsterhigh.fullversion_sale"},
        {"com.elvetra.spook.characterpack1_sale", "com.norsano.monsterhigh.packone_sale"},
        {"com.elvetra.spook.characterpack2_sale", "com.norsano.monsterhigh.packtwo_sale"},
        {"com.elvetra.spook.characterpack3_sale", "com.norsano.monsterhigh.packthree_sale"},
        {"com.norsano.monsterhigh.springspecial_sale", "com.norsano.monsterhigh.springspecialoffer"},
        {"com.elvetra.spook.noadspack_sale", "com.norsano.monsterhigh.noads_sale"},
    };

    /// <summary>
    /// Maps internal ids to Google store product ids. ConvertToInternalProductId reads this table
    /// in reverse, and both ConvertToLiveProductId methods read it forward, so a pack missing here
    /// cannot be converted in either direction.
    /// </summary>
    public static readonly Dictionary<string, string> k_packToTabTaleGoogle = new Dictionary<string, string>
    {
        {"com.elvetra.spook.fullpack", "com.norsano.monster.high_fullversion"},
        {"com.elvetra.spook.characterpack1", "com.norsano.monster.high_packone"},
        {"com.elvetra.spook.characterpack2", "com.norsano.monster.high_packtwo" },
        {"com.elvetra.spook.characterpack3", "com.norsano.monster.high_packthree" },
        {"com.norsano.monsterhigh.springbreakpack", "com.norsano.monster.high_springbreakpack" },
        {"com.norsano.monsterhigh.halloweenpack", "com.norsano.monster.high_halloweenpack" },
        {"com.elvetra.spook.noadspack", "com.norsano.monster.high_noads"},
            
        {"com.elvetra.spook.fullpack_sale", "com.norsano.monster.high_fullversion_sale"},
        {"com.elvetra.spook.characterpack1_sale", "com.norsano.monster.high_packone_sale"},
        {"com.elvetra.spook.characterpack2_sale", "com.norsano.monster.high_packtwo_sale"},
        {"com.elvetra.spook.characterpack3_sale", "com.norsano.monster.high_packthree_sale"},
        {"com.norsano.monsterhigh.springspecial_sale", "com.norsano.monsterhigh.springspecialoffer"},
        {"com.norsano.monsterhigh.halloween_sale", "com.norsano.monsterhigh.halloweenspecialoffer"},
        {"com.elvetra.spook.noadspack_sale", "com.norsano.monster.high_noads_sale"},
    };

    /// <summary>
    /// Amazon store ids. This table covers only the full pack, the three character packs and the
    /// no-ads pack, each with its sale id; the spring and Halloween packs have no entry.
    /// </summary>
    public static readonly Dictionary<string, string> k_packToTabTaleAmazon = new Dictionary<string, string>
    {
        {"com.elvetra.spook.fullpack", "com.norsano.monsterhighamazon_fullversion"},
        {"com.elvetra.spook.characterpack1", "com.norsano.monsterhighamazon_packone"},
        {"com.elvetra.spook.characterpack2", "com.norsano.monsterhighamazon_packtwo" },
        {"com.elvetra.spook.characterpack3", "com.norsano.monsterhighamazon_packthree" },
        {"com.elvetra.spook.noadspack", "com.norsano.monsterhighamazon_noads"},
            
        {"com.elvetra.spook.fullpack_sale", "com.norsano.monsterhighamazon_fullversion_sale"},
        {"com.elvetra.spook.characterpack1_sale", "com.norsano.monsterhighamazon_packone_sale"},
        {"com.elvetra.spook.characterpack2_sale", "com.norsano.monsterhighamazon_packtwo_sale"},
        {"com.elvetra.spook.characterpack3_sale", "com.norsano.monsterhighamazon_packthree_sale"},
        {"com.elvetra.spook.noadspack_sale", "com.norsano.monsterhighamazon_noads_sale"},
    };

    /// <summary>
    /// Holds the base and sale ids of the no-ads pack.
    /// </summary>
    public static readonly List<string> k_packsRV = new List<string>
    {
        "com.elvetra.spook.noadspack",
        "com.elvetra.spook.noadspack_sale",
    };

    public const int k_activePromoSortPatternValue = 6;
    public const int k_inactivePromoSortPatternValue = 2;
    public static readonly int[] k_iconSortPattern = { -7, 0, 5, 3 };

    #region Utilitive Methods

    /// <summary>
    /// Returns the keys of k_packToLocks, sale and base ids alike, in the order the dictionary
    /// enumerates them. PriorityFilterSort uses this order for every pack after the main and
    /// priority ones, so a product appears in that sort only if its id is a key of k_packToLocks.
    /// </summary>
    public static string[] GetInternalProductIds() {
        return k_packToLocks.Keys.ToArray();
    }

    /// <summary>
    /// PriorityFilterSort matches product ids against this value with StartsWith. Because of that,
    /// com.elvetra.spook.fullpack_sale also counts as the main pack there.
    /// </summary>
    public static string GetMainInternalProductId() {
        return "com.elvetra.spook.fullpack";
    }

    // Priority is
    // 1. Main Pack
    // 2. Priority Pack
    // 3. Everything else ordered in an etical way (which should be a predefined order)
    // We also merge sales and prices, but not sales together with Main Pack
    public static IAPProduct[] PriorityFilterSort(IAPProduct[] toSort, string priorityProductId)
    {
        // An empty array is returned as the same instance, not a copy.
        if (toSort.Length == 0)
        {
            return toSort;
        }
        // tempArray receives one entry per sale/base pair, whichever of the two is cheaper, plus
        // every product that has no sale twin in toSort.
        var tempArray = new List<IAPProduct>(toSort.Length);
        for (int i = 0; i < toSort.Length; i++)
        {
            // A sale id resolves its pair here. The base iteration below skips itself whenever its
            // sale exists, so each pair is added exactly once.
            if (IsSaleProductId(toSort[i].ProductId))
            {
                var nonSaleProductId = ConvertToNonSaleProductId(toSort[i].ProductId);
                // Linear search over the whole input, so this loop costs time quadratic in the
                // number of products.
                var nonSaleProduct = Array.Find(toSort, p => p.ProductId == nonSaleProductId);
                
                // A sale product whose base is not in toSort adds nothing, and it is left out of
                // the result.
                if (nonSaleProduct != null)
                {
                    // The sale wins only when it is strictly cheaper. Example: a sale at 4.99
                    // against a base at 9.99 adds the sale; at 9.99 against 9.99 the base is added
                    // instead.
                    if (toSort[i].LocalisedPrice < nonSaleProduct.LocalisedPrice)
                    {
                        tempArray.Add(toSort[i]);
                    }
                    else
                    {
                        tempArray.Add(nonSaleProduct);
                    }
                }
            }
            else
            {
                // A non-sale product is added only when no sale twin is present, because otherwise
                // the sale iteration has already picked one of the two. The spring and Halloween
                // special-offer ids don't end in "_sale", so they always take this branch and stay
                // separate entries beside their packs.
                var saleProductId = ConvertToSaleProductId(toSort[i].ProductId);
                var saleProduct = Array.Find(toSort, p => p.ProductId == saleProductId);
                if (saleProduct == null)
                {
                    tempArray.Add(toSort[i]);
                }
            }
        }
        var sortedArray = new List<IAPProduct>(tempArray.Count);
        // StartsWith rather than equality, so whichever of the full pack and its sale survived the
        // merge is found. Find returns the first match in tempArray order.
        var mainPack = tempArray.Find(p => p.ProductId.StartsWith(GetMainInternalProductId()));
        if (mainPack != null)
        {
            sortedArray.Add(mainPack);
        }

        // validate that priorityProduct is not part of sale
        priorityProductId = ConvertToNonSaleProductId(priorityProductId ?? GetMainInternalProductId());
        // priorityProductId was just reduced to its base id, with null standing for the main pack.
        // When it equals the main pack, that pack is already placed and nothing more is added
        // here.
        if (priorityProductId != GetMainInternalProductId())
        {
            // The prefix match again catches the sale twin. For example, priority characterpack2
            // finds characterpack2_sale if the sale won the merge.
            var priorityPack = tempArray.Find(p => p.ProductId.StartsWith(priorityProductId));
            if (priorityPack != null)
            {
                sortedArray.Add(priorityPack);
            }
        }
        // Remaining products follow the key order of k_packToLocks. Any product in toSort whose id
        // is not a key there is not placed in the result.
        var sortOrder = GetInternalProductIds();
        for (int i = 0; i < sortOrder.Length; i++)
        {
            // Ignore since we've already added those... But we have to parser sale
            if (sortOrder[i].StartsWith(priorityProductId) || sortOrder[i].StartsWith(GetMainInternalProductId()))
            {
                // Both the base key and the sale key of the main and priority packs start with
                // their base ids. Both are skipped here, so neither pack is added twice.
                continue;
            }
            // Exact match, so each key adds at most the one product that carries that id.
            var pack = tempArray.Find(p => p.ProductId == sortOrder[i]);
            if (pack != null)
            {
                sortedArray.Add(pack);
            }
        }
        // Example: toSort holds fullpack 9.99, fullpack_sale 4.99, characterpack2 2.99 and
        // noadspack 1.99, with priority null. The merge keeps fullpack_sale, characterpack2 and
        // noadspack. fullpack_sale is placed first as the main pack, and the key walk skips both
        // fullpack keys and then appends characterpack2 and noadspack, giving [fullpack_sale,
        // characterpack2, noadspack].
        return sortedArray.ToArray();
    }

    /// <summary>
    /// Reverse lookup in the Google table. It scans the entries and returns the first key whose
    /// value equals productId, or an empty string when no value matches. If two keys ever shared a
    /// value, the enumeration order would decide which key is returned.
    /// </summary>
    public static string ConvertToInternalProductId(string productId)
    {
        foreach (var item in k_packToTabTaleGoogle)
        {
            if (item.Value == productId)
            {
                return item.Key;
            }
        }
        return string.Empty;
    }
    
    /// <summary>
    /// Forward lookup in the Google table. An id that is not a key there yields an empty string
    /// instead of an exception.
    /// </summary>
    public static string ConvertToLiveProductIdForced(string productId)
    {
        return k_packToTabTaleGoogle.GetValueOrDefault(productId, string.Empty);
    }

    /// <summary>
    /// Same body as ConvertToLiveProductIdForced; both read the Google table and fall back to an
    /// empty string.
    /// </summary>
    public static string ConvertToLiveProductId(string productId)
    {
        return k_packToTabTaleGoogle.GetValueOrDefault(productId, string.Empty);
    }
    #endregion

    #region IAP Utils

    // Is player responsible for parent purchases, too
    public static bool IsAvailableToPurchase(IAPProduct product, IAPProduct[] allProducts)
    {
        // A PlayerPrefs key named after the product id makes the product unavailable. Only the
        // key's presence is tested, never its stored value.
        if (PlayerPrefs.HasKey(product.ProductId))
        {
            return false;
        }

        // Every pack that lists this product among its locks is checked recursively, so a product
        // is unavailable if any containing pack is. Example: for characterpack2 the parents are
        // fullpack and characterpack2_sale, when they are in allProducts. If PlayerPrefs has
        // fullpack, that recursive call returns false and so does this one. Fullpack's own parent,
        // fullpack_sale, is checked the same way one level higher. The recursion ends only while
        // no pack can reach itself through k_packToLocks.
        List<IAPProduct> parentProducts = FindParentPackProducts(product, allProducts);
        for (int i = 0; i < parentProducts.Count; i++)
        {
            if (!IsAvailableToPurchase(parentProducts[i], allProducts))
            {
                return false;
            }
        }
        // Reached only when neither the product nor any containing pack found in allProducts has a
        // PlayerPrefs key.
        return true;
    }

    /// <summary>
    /// Collects, in k_packToLocks enumeration order, each product in allProducts whose lock list
    /// names this product's id. Parents absent from allProducts are skipped, so a pack not in the
    /// current product list cannot block its contents.
    /// </summary>
    private static List<IAPProduct> FindParentPackProducts(IAPProduct product, IAPProduct[] allProducts)
    {
        var ret = new List<IAPProduct>();
        foreach (var keyVal in k_packToLocks)
        {
            // Enumerable.Contains over the lock array, using exact, case-sensitive string
            // equality.
            if (keyVal.Value.Contains(product.ProductId))
            {
                var relatedProduct = Array.Find(allProducts, delegate(IAPProduct p) { return p.ProductId == keyVal.Key; });
                if (relatedProduct != null)
                {
                    ret.Add(relatedProduct);
                }
            }
        }
        return ret;
    }

    /// <summary>
    /// Counts the still-locked names under every key of k_packToLocks, following nested packs. A
    /// sale key therefore reports the same count as its base, and fullpack's count includes those
    /// of the packs it lists. The count is of list entries, not distinct names: summer_shoes_02
    /// appears both directly under fullpack and under noadspack, so while it is locked it adds two
    /// to fullpack. Packs with nothing locked are left out unless in_includeEmpty is true, in which
    /// case they appear with 0.
    /// </summary>
    public static Dictionary<string, int> FindPacksWithLockedLocks(bool in_includeEmpty = false)
    {
        var ret = new Dictionary<string, int>();
        foreach (var pack in k_packToLocks)
        {
            var locks = FindLockedLocks(pack.Key, true);
            if (locks.Count > 0 || in_includeEmpty)
            {
                // Keys come straight from the dictionary being enumerated, so Add never meets a
                // duplicate.
                ret.Add(pack.Key, locks.Count);
            }
        }
        return ret;
    }

    /// <summary>
    /// Appends every name under productId that LockBank reports as locked to out_lockedLocks, and
    /// returns that same list. A null list is replaced with a new one, so callers may pass nothing.
    /// An id that is not a key of k_packToLocks adds nothing and returns the list unchanged.
    /// </summary>
    public static List<string> FindLockedLocks(string productId, bool in_recurseIntoPacks = false, List<string> out_lockedLocks = null)
    {
        if (out_lockedLocks == null)
        {
            out_lockedLocks = new List<string>();
        }
        
        string[] locks;
        if (k_packToLocks.TryGetValue(productId, out locks))
        {
            for (int i = 0; i < locks.Length; ++i)
            {
                // Names that are themselves pack keys are never passed to LockBank. With
                // in_recurseIntoPacks they are expanded into their own lock names; without it they
                // are skipped entirely.
                if (k_packToLocks.ContainsKey(locks[i]))
                {
                    if (in_recurseIntoPacks)
                    {
                        // Nested calls always recurse and share the caller's output list, so names
                        // from every depth collect in one list in depth-first order. Example:
                        // fullpack_sale expands into fullpack, which expands into characterpack1,
                        // characterpack2, characterpack3, springbreakpack, halloweenpack and
                        // noadspack in listing order. This terminates only while the pack nesting
                        // has no cycles.
                        FindLockedLocks(locks[i], true, out_lockedLocks);
                    }
                }
                else if (LockBank.GetInstance().IsLocked(locks[i]))
                {
                    // No de-duplication takes place: a name reached through several listings is
                    // added once per listing.
                    out_lockedLocks.Add(locks[i]);
                }
            }
        }
        return out_lockedLocks;
    }

    // Changes product id from sale to normal
    // com.elvetra.spook.fullpack_sale -> com.elvetra.spook.fullpack
    private static string ConvertToNonSaleProductId(string productId)
    {
        // Replace removes every occurrence of "_sale", not only a trailing one; the ids in these
        // tables contain it only as a suffix. A null id throws, which is why PriorityFilterSort
        // substitutes the main id for a null priority before calling this.
        return productId.Replace("_sale", string.Empty);
    }

    // Changes product id from normal to sale
    // com.elvetra.spook.fullpack -> com.elvetra.spook.fullpack_sale
    private static string ConvertToSaleProductId(string productId)
    {
        // Appends the suffix unconditionally, so passing an id that already ends in "_sale" gives
        // a doubled suffix that matches no product in these tables.
        return productId + "_sale";
    }

    private static bool IsSaleProductId(string productId)
    {
        // Only the literal suffix counts. The spring and Halloween special-offer ids lack it, so
        // these helpers never treat them as sales or compare them against their packs.
        return productId.EndsWith("_sale");
    }

    /// <summary>
    /// Returns the first sale product, in array order, that is strictly cheaper than its base in
    /// the same array, or null when there is none. A sale whose base is missing from allProducts is
    /// never returned.
    /// </summary>
    public static IAPProduct TryFindPrioritySale(IAPProduct[] allProducts)
    {
        for (int i = 0; i < allProducts.Length; i++)
        {
            if (IsSaleProductId(allProducts[i].ProductId))
            {
                var nonSaleProductId = ConvertToNonSaleProductId(allProducts[i].ProductId);
                var nonSaleProduct = Array.Find(allProducts, p => p.ProductId == nonSaleProductId);
                if (nonSaleProduct != null && allProducts[i].LocalisedPrice < nonSaleProduct.LocalisedPrice)
                {
                    return allProducts[i];
                }
            }
        }
        return null;
    }

    /// <summary>
    /// Returns -1 for a non-sale id, for a missing base, or for a sale that is not strictly
    /// cheaper. Otherwise it returns the saving as a whole percentage of the base price. Example:
    /// base 4.99 and sale 2.99 give (4.99 - 2.99) / 4.99 * 100 = 40.08, which rounds to 40.
    /// </summary>
    public static int TryGetPercentageDiscount(IAPProduct sellingProduct, IAPProduct[] allProducts)
    {
        if (!IsSaleProductId(sellingProduct.ProductId))
        {
            return -1;
        }
        var nonSaleProductId = ConvertToNonSaleProductId(sellingProduct.ProductId);
        var nonSaleProduct = Array.Find(allProducts, p => p.ProductId == nonSaleProductId);
        if (nonSaleProduct != null && sellingProduct.LocalisedPrice < nonSaleProduct.LocalisedPrice)
        {
            // Each operand is cast to float, so the subtraction, the division and the rounding all
            // happen in float precision, whatever numeric type LocalisedPrice has.
            return Mathf.RoundToInt(((float)nonSaleProduct.LocalisedPrice - (float)sellingProduct.LocalisedPrice) / (float)nonSaleProduct.LocalisedPrice * 100f);
        }
        return -1;
    }

    /// <summary>
    /// For a sale product, returns the base product's display price string, the price the sale is
    /// measured against. Unlike TryGetPercentageDiscount, it does not check that the sale is
    /// cheaper. Returns an empty string for a non-sale id or a missing base.
    /// </summary>
    public static string TryGetOldPrice(IAPProduct sellingProduct, IAPProduct[] allProducts)
    {
        if (!IsSaleProductId(sellingProduct.ProductId))
        {
            return string.Empty;
        }
        var nonSaleProductId = ConvertToNonSaleProductId(sellingProduct.ProductId);
        var nonSaleProduct = Array.Find(allProducts, p => p.ProductId == nonSaleProductId);
        if (nonSaleProduct != null)
        {
            return nonSaleProduct.LocalisedPriceString;
        }
        return string.Empty;
    }

    #endregion
}
