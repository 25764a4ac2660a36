/*
 * Base for research tree views. On Awake it gathers every template from the unavailable, available
 * and finished dictionaries into one list, orders it, and records the templates without
 * dependencies as roots. The ordering sorts by tree sort key (descending), then highest science
 * pack order, then id. A greedy pass then places each next template after the one whose wording is
 * most similar. Subclasses build their display from getAllResearch or getAllRootLevelResearch
 * through ProcessEntry, using getState and instantiateResearchEntry to spawn colored entries.
 */
using RENMETIX;
using System;
using System.Collections.Generic;
using System.Linq;
using Unity.Mathematics;
using UnityEngine;

public abstract class ResearchDisplay : MonoBehaviour
{

    public class GraphEntry
    {
        public ResearchTemplate researchTemplate;
        public int sciencePack;
        public bool compact = false;
        public ResearchTreeViewItem treeViewItem = null;
        public List<ResearchTreeViewItem> extraDependencies = null;
        public List<ResearchTreeViewItem> extraDownstream = null;
    }

    protected Dictionary<ResearchTemplate, GraphEntry> entries = new Dictionary<ResearchTemplate, GraphEntry>();
    protected List<ResearchTemplate> allResearch;
    protected List<ResearchTemplate> allRootReasearch;

    public enum eGraphHighlightState
    {
        SELECTED,
        AVAILABLE,
        UNAVAILABLE,
        FINISHED
    }
    protected void Awake()
    {
        allResearch = new List<ResearchTemplate>();
        foreach(KeyValuePair<ulong, ResearchTemplate> kv in ResearchSystem.getUnavailableResearchTemplateDictionary())
        {
            allResearch.Add(kv.Value);
        }
        foreach(KeyValuePair<ulong, ResearchTemplate> kv in ResearchSystem.getAvailableResearchTemplateDictionary())
        {
            allResearch.Add(kv.Value);
        }
        foreach(KeyValuePair<ulong, ResearchTemplate> kv in ResearchSystem.getFinishedResearchTemplateDictionary())
        {
            allResearch.Add(kv.Value);
        }

        var sortedResearches = allResearch.OrderByDescending(a => a.researchTreeSortKey).ThenBy(a => a.highestSciencePackSortingOrder).ThenBy(a => a.id).ToList();
        allResearch = clusterSimilarItems(sortedResearches);

        allRootReasearch = new List<ResearchTemplate>();
        foreach (ResearchTemplate rt in allResearch)
        {
            if (rt.list_researchDependencies.Count <= 0)
            {
                allRootReasearch.Add(rt);
            }
        }
    }

    /// <summary>
    /// Keeps the first sorted item first, then keeps adding the unplaced item most similar to the
    /// last placed one. OrderByDescending is stable, so ties keep the earlier sort order. Each step
    /// scores every remaining item, giving roughly n squared similarity calls for n templates.
    /// </summary>
    private static List<ResearchTemplate> clusterSimilarItems(List<ResearchTemplate> allResearches)
    {

        if ((allResearches == null) || !allResearches.Any())
        {
            return new List<ResearchTemplate>();
        }

        List<ResearchTemplate> sortedItems = new List<ResearchTemplate> { allResearches.First() };

        while (sortedItems.Count() < allResearches.Count())
        {
            ResearchTemplate lastItem = sortedItems.Last();
            ResearchTemplate mostSimilarItem = allResearches.Where(item => !sortedItems.Contains(item)).OrderByDescending(item => calculateContextualSimilarity(item, lastItem)).First();

            sortedItems.Add(mostSimilarItem);

        }

        return sortedItems;
    }

    /// <summary>
    /// Compares researchContext words when both templates have one, and originalName words for both
    /// otherwise. The score is the number of distinct shared words divided by the shorter word
    /// count: "iron plate" against "iron gear wheel" shares 1 word out of min(2, 3), giving 0.5.
    /// </summary>
    private static double calculateContextualSimilarity(ResearchTemplate a, ResearchTemplate b)
    {

        string[] aWords = string.IsNullOrEmpty(a.researchContext) || string.IsNullOrEmpty(b.researchContext) ?
            a.originalName.ToLowerInvariant().Split(" ",StringSplitOptions.RemoveEmptyEntries) :
            a.researchContext.ToLowerInvariant().Split(" ", StringSplitOptions.RemoveEmptyEntries);
        
        string[] bWords = string.IsNullOrEmpty(a.researchContext) || string.IsNullOrEmpty(b.researchContext) ?
            b.originalName.ToLowerInvariant().Split(" ", StringSplitOptions.RemoveEmptyEntries) :
            b.researchContext.ToLowerInvariant().Split(" ", StringSplitOptions.RemoveEmptyEntries);

        int sharedWords = aWords.Intersect(bWords).Count();
        
        int totalWords = Math.Min(aWords.Length, bWords.Length);

        return (double)sharedWords / totalWords;
    }


    /// <summary>
    /// Membership decides the state: a template in the unavailable dictionary is UNAVAILABLE, one
    /// in the finished dictionary is FINISHED, and any other is AVAILABLE. SELECTED is never
    /// returned here.
    /// </summary>
    protected eGraphHighlightState getState(ResearchTemplate r)
    {
        if (!ResearchSystem.getUnavailableResearchTemplateDictionary().ContainsKey(r.id))
        {
            if (!ResearchSystem.getFinishedResearchTemplateDictionary().ContainsKey(r.id))
            {
                return eGraphHighlightState.AVAILABLE;
            }
            else
            {
                return eGraphHighlightState.FINISHED;
            }
        }
        
        return eGraphHighlightState.UNAVAILABLE;

    }

    protected abstract GraphEntry ProcessEntry(ResearchTemplate rt, eGraphHighlightState highlightState);

    protected List<ResearchTemplate> getAllResearch()
    {
        return allResearch;
    }

    protected List<ResearchTemplate> getAllRootLevelResearch()
    {
        return allRootReasearch;
    }

    public static ResearchEntry instantiateResearchEntry(ResearchTemplate rt, eGraphHighlightState highlightState, Transform t)
    {
        ResearchEntry entry = UnityEngine.Object.Instantiate(ResourceDB.ui_researchEntry, t).GetComponent<ResearchEntry>();
        switch (highlightState)
        {
            // SELECTED is drawn with the AVAILABLE color.
            case eGraphHighlightState.SELECTED:
            case eGraphHighlightState.AVAILABLE:
                entry.init(rt, ResearchEntry.eHighlightColorState.AVAILABLE);
                break;
            case eGraphHighlightState.UNAVAILABLE:
                entry.init(rt, ResearchEntry.eHighlightColorState.UNAVAILABLE);
                break;
            case eGraphHighlightState.FINISHED:
                entry.init(rt, ResearchEntry.eHighlightColorState.FINISHED);
                break;
        }
        return entry;
    }
}
