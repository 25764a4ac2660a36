/*
 * One row of a crafting-recipe tooltip: an icon plus a line of text for an element amount, an item
 * amount, a producing building or the character. Each init method stores its input in the matching
 * public fields, which are kept out of Unity serialization. It then builds its text and passes it
 * to setFrameContent.
 */
using UnityEngine;
using UnityEngine.UI;

public class TooltipCraftingRecipeEntry : MonoBehaviour
{
    public Image uiImage_icon;
    public LayoutElement layoutElement_icon;
    public LayoutElement layoutElement_text;
    public UIText uiText_recipeText;

    [System.NonSerialized]
    public ItemTemplate itemTemplate;
    [System.NonSerialized]
    public ElementTemplate elementTemplate;
    [System.NonSerialized]
    public BuildableObjectTemplate bot;
    [System.NonSerialized]
    public uint amount;
    [System.NonSerialized]
    public long amount_fpm; // fixed point multiplier
    [System.NonSerialized]
    public long percentage_fpm; // fixed point multiplier

    public void initCraftingRecipeEntry(ElementTemplate elementTemplate, long amount_fpm)
    {
        this.elementTemplate = elementTemplate;
        this.amount_fpm = amount_fpm;
        // toLiter converts the fixed-point amount before it is joined with the element name.
        setFrameContent(elementTemplate.icon, amount_fpm.toLiter() + " " + elementTemplate.name);
    }

    public void initCraftingRecipeEntry(ItemTemplate itemTemplate, uint amount, bool doResourceCheck, byte colorType, long percentage_fpm)
    {
        this.itemTemplate = itemTemplate;
        this.amount = amount;
        this.percentage_fpm = percentage_fpm;

        // With a resource check, the row is only the amount and name wrapped in a rich-text color
        // tag; percentage_fpm is not shown.
        if (doResourceCheck)
        {
            string content = "";
            // colorType 0 picks red, 1 picks yellow, and any other value picks green.
            if (colorType == 0)
            {
                content += "<color=#"+ColorUtility.ToHtmlStringRGB(ResourceDB.resourceLinker.color_red) +">";
            } else if (colorType == 1)
            {
                content += "<color=#"+ColorUtility.ToHtmlStringRGB(ResourceDB.resourceLinker.color_yellow) +">";
            }
            else
            {
                content += "<color=#"+ColorUtility.ToHtmlStringRGB(ResourceDB.resourceLinker.color_green) +">";
            }

            content += amount + " x " + itemTemplate.name + "</color>";
            setFrameContent(itemTemplate.icon, content);

        }
        else
        {
            // A value of 10000 stands for 100 percent, so only those rows get the plain "amount x
            // name" text.
            if (percentage_fpm == 10000L)
            {
                setFrameContent(itemTemplate.icon, PoMgr._po("TOOLTIP_CRAFTING_RECIPE_IO_ROW", "{0} x {1}", amount, itemTemplate.name));
            }
            else
            {
                if (amount == 1u)
                {
                        // Converts to a percentage with two decimals, e.g. 3333 gives 3333 * 100 /
                        // 10000 = 33.33, shown as "33.33%" followed by the name.
                        setFrameContent(itemTemplate.icon, PoMgr._po("TOOLTIP_CRAFTING_RECIPE_IO_ROW_SINGLE_ONE", "{0}% {1}", System.Math.Round((percentage_fpm * 100) / 10000d, 2), itemTemplate.name));
                }
                else
                {
                        // Same percentage as above, with the amount added in parentheses for any
                        // amount other than 1.
                        setFrameContent(itemTemplate.icon, PoMgr._po("TOOLTIP_CRAFTING_RECIPE_IO_ROW_SINGLE_AMOUNT", "{0}% {1} ({2})", System.Math.Round((percentage_fpm * 100) / 10000d, 2), itemTemplate.name, amount));
                }
            }
        }
    }

    public void initBotEntry(BuildableObjectTemplate bot, CraftingRecipe cr)
    {
        this.bot = bot;

        // Fixed-point milliseconds are divided by 10000 with integer division, then by 1000 to get
        // seconds, e.g. 15,000,000 gives 1500 ms and then 1.5 s.
        setFrameContent(bot.parentItemTemplate.icon_64, PoMgr._po("TOOLTIP_CRAFTING_RECIPE_BOT_PRODUCING", "{0} ({1}s)", bot.parentItemTemplate.name, System.Math.Round(ProducerGO.getProducerCraftTimeInMsFPM(bot, cr) / 10000L / 1000f,3)));
    }

    public void initCharacterBotEmulation(CraftingRecipe cr)
    {
        // The local character's crafting time in ms, shown in seconds to three decimals, e.g. 2500
        // gives 2.5.
        setFrameContent(ResourceDB.resourceLinker.sprite_wrench_120, PoMgr._po("TOOLTIP_CRAFTING_RECIPE_CHARACTER_PRODUCING", "Character ({0}s)", System.Math.Round(Character.getCraftingTimeForRecipeInMs(GameRoot.getClientCharacter(), cr) / 1000f, 3)));
    }

    void setFrameContent(Sprite icon, string content)
    {
        uiImage_icon.sprite = icon;
        uiText_recipeText.setText(content);
    }

    public void destroy()
    {
        Destroy(gameObject);
    }
}
