/*
 * Builds a page's body by instantiating one header, text or image element per paragraph, in
 * template order, as children of this object. Image elements are kept in list_images so
 * InfoDatabaseFrame.displayPage can reposition their overlay texts once the page is visible; a
 * paragraph of any other type is logged and skipped.
 */
using System.Collections.Generic;
using UnityEngine;

public class InfoDatabaseParagraphContainer : MonoBehaviour {
    public List<InfoDatabaseParagraphImage> list_images = new List<InfoDatabaseParagraphImage>();

    public void init(InfoDatabaseTemplate infoDbTemplate) {
        foreach(InfoDatabaseTemplate.InfoDbParagraph paragraph in infoDbTemplate.paragraphs) {
            switch(paragraph.paragraphType) {
                case InfoDatabaseTemplate.InfoDbParagraph.ParagraphType.Header:
                    UIText tmp_header = GameObject.Instantiate(ResourceDB.ui_infoDB_paragraphContainer_header, this.transform, false).GetComponent<UIText>();
                    tmp_header.setText(paragraph.header);
                    break;
                case InfoDatabaseTemplate.InfoDbParagraph.ParagraphType.Text:
                    UIText tmp_text = GameObject.Instantiate(ResourceDB.ui_infoDB_paragraphContainer_text, this.transform, false).GetComponent<UIText>();
                    tmp_text.setText(paragraph.text);
                    break;
                case InfoDatabaseTemplate.InfoDbParagraph.ParagraphType.Image:
                    InfoDatabaseParagraphImage tmp_image = GameObject.Instantiate(ResourceDB.ui_infoDB_paragraphContainer_image, this.transform, false).GetComponent<InfoDatabaseParagraphImage>();
                    tmp_image.init(paragraph);
                    // Only images are tracked, since headers and texts need no work after
                    // creation.
                    list_images.Add(tmp_image);
                    break;
                default:
                    Debug.LogError("InfoDatabaseParagraphContainer.init: invalid type!");
                    break;
            }
        }
    }
}
