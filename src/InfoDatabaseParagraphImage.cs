using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class InfoDatabaseParagraphImage : MonoBehaviour {
    public Image image;
    public LayoutElement layoutElement;
    public RectTransform rectTransform;

    const float containerWidth = 520;
    const float maxImageHeight = 400;

    private Dictionary<UIText, InfoDatabaseTemplate.InfoDbImageTextData> dict_imageTextData = new Dictionary<UIText, InfoDatabaseTemplate.InfoDbImageTextData>();

    public void init(InfoDatabaseTemplate.InfoDbParagraph paragraph) {
        // resize image so its not bigger than the container width
        // so basically, we check the aspect ratio, then check how big the image has to get to fill 520px, 
        // then we do some weirdtos maths to make the image get smaller and smaller if the width/height exceed that (height if its not square)
        float scaler = paragraph.image.rect.width / containerWidth;
        // Height at 520px width: a 1040x600 sprite gives scaler 2 and height 300.
        float height = (paragraph.image.rect.height / scaler);

        //for some reason normal images look fucked up but during debugging they looked fine.
        // this line just give all images the same size o fucking well
        height = Mathf.Min(height, maxImageHeight);

        image.sprite = paragraph.image;
        // With the height capped, preserveAspect narrows tall sprites; 520x1000 is capped at 400
        // high and drawn about 208 wide.
        image.preserveAspect = true;
        layoutElement.preferredHeight = height;

        // setup image overlays
        if(paragraph.addImageText) {
            // addImageText with a null list adds no overlays.
            if(paragraph.imageTextData != null) {
                foreach(InfoDatabaseTemplate.InfoDbImageTextData data in paragraph.imageTextData) {
                    UIText newText = GameObject.Instantiate(ResourceDB.uiElements_uiText, this.transform, false).GetComponent<UIText>();
                    newText.setText(data.text);
                    newText.setTextColor(data.textColor);
                    newText.setAutoSize(true, 12, data.autoSizeMax);
                    newText.setRaycastTarget(false);
                    newText.fontAssetSO = ResourceDB.resourceLinker.fa_opensans_outline;
                    newText.fontWeight = UIText.FontWeight.FW600;

                    if(data.hasCenteredHorizontalAlignment) {
                        newText.tmp.horizontalAlignment = TMPro.HorizontalAlignmentOptions.Center;
                    }

                    // Font, weight and alignment are set before applyStyle.
                    newText.applyStyle();
                    dict_imageTextData.Add(newText, data);
                }

                //populate the image with UITexts now, but they might still be misaligned or skewed
            }
        }
    }

    /// <summary>
    /// Maps overlay anchors, given as fractions of the image, onto the wider container. The sizing
    /// repeats init's fit with the 400px cap.
    /// </summary>
    public void refreshUITextPosition(float paragraphContainerWidth) {
        float scaler = 1f;

        // image rect vs container

        if(this.image.sprite.rect.width >= this.image.sprite.rect.height) {
            // normal or square image
            scaler = Mathf.Max(this.image.sprite.rect.width / containerWidth, this.image.sprite.rect.height / maxImageHeight);
        } else {
            // rectangle image
        	scaler = this.image.sprite.rect.height / maxImageHeight;
        }
        
        // Displayed sprite width. Example: a 400x800 sprite gives scaler 2, so it is 200 wide.
        float widthAdjusted = (image.sprite.rect.width / scaler);
        float widthScaler = widthAdjusted / paragraphContainerWidth;
        // Half the unused width, as a fraction. In a 560 container, widthScaler is about 0.357 and
        // the offset about 0.321, so image x 0..1 maps to about 0.321..0.679.
        float widthOffset = (paragraphContainerWidth - widthAdjusted) / 2f / paragraphContainerWidth;

        // now position the image text over the image as a whole
        foreach(KeyValuePair<UIText,InfoDatabaseTemplate.InfoDbImageTextData> tmp_dict in this.dict_imageTextData) {
            RectTransform rect = tmp_dict.Key.GetComponent<RectTransform>();
            // Y anchors are used unchanged, since the image fills the element's full height.
            rect.anchorMin = new Vector2(tmp_dict.Value.bottomLeftAnchor.x * widthScaler + widthOffset, tmp_dict.Value.bottomLeftAnchor.y);
            rect.anchorMax = new Vector2(tmp_dict.Value.topRightAnchor.x * widthScaler + widthOffset, tmp_dict.Value.topRightAnchor.y);
            rect.pivot = new Vector2(0.5f, 0.5f);

            rect.setBottom(0f);
            rect.setTop(0f);
            rect.setLeft(0f);
            rect.setRight(0f);            
        }
    }
}
