/*
 * Deletes the selected pages of a document and keeps a stack of snapshots for each document, so
 * deletions can be undone most recent first. DeleteSelectedPages records each selected page with
 * the index it had before removal, removes the pages and pushes the snapshot. UndeletePages pops
 * the latest snapshot and inserts its pages back. HasEntries reports whether an undo is available,
 * and telemetry events are recorded on both paths.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using AbLog.Commons.Interfaces;

using EasyPDF.Helpers;
using EasyPDF.Interfaces;
using EasyPDF.Services.Telemetry;

namespace EasyPDF.Services
{
    /// <summary>
    /// Handles deletion of pages of a <see cref="IDocument"/>.
    /// </summary>
    internal class PageDeletionManager : IPageDeletionManager
    {
        private readonly ITelemetryDataCollector _telemetryDataCollector;
        private readonly IAbLog _log;
        /// <summary>
        /// One history per document, created on the first deletion by GetPageDeletionHistory;
        /// HasEntries and UndeletePages only read it, so a document with no deletions has no entry.
        /// </summary>
        private readonly Dictionary<IDocument, PageDeletionHistory> _deleteHistories = new();

        public PageDeletionManager(ITelemetryDataCollector telemetryDataCollector, IAbLog logger)
        {
            _telemetryDataCollector = telemetryDataCollector;
            _log = logger;
        }

        /// <inheritdoc/>
        public bool HasEntries(IDocument document)
        {
            bool result = false;
            if (_deleteHistories.TryGetValue(document, out PageDeletionHistory? deletionHistory))
            {
                result = deletionHistory.Count > 0;
            }
            return result;
        }

        private PageDeletionHistory GetPageDeletionHistory(IDocument document)
        {
            if (!_deleteHistories.TryGetValue(document, out PageDeletionHistory? history))
            {
                history = new();
                _deleteHistories.Add(document, history);
            }
            return history;
        }

        /// <inheritdoc/>
        public void DeleteSelectedPages(IDocument document)
        {
            // ToList copies the selection, so pages can be removed from document.Pages below
            // without changing the sequence being iterated; the copy keeps document order, so the
            // snapshot indices ascend.
            var selectedPagesCopy = document.Pages.Where(x => x.IsSelected).ToList();

            // With nothing selected, no log, telemetry or history entry is made.
            if (selectedPagesCopy.Count <= 0)
            {
                return;
            }

            _log?.Info($"Deleting selected pages...");
            _telemetryDataCollector.RecordEvent(EventCategory.Page, "delete", "pageCount", selectedPagesCopy.Count);

            PageDeletionHistory history = GetPageDeletionHistory(document);

            PageDeletionSnapshot snapshot = new();
            // All indices are taken before any removal, so they are original positions: selecting
            // B and D in A B C D E stores 1 and 3.
            foreach (var page in selectedPagesCopy)
            {
                snapshot.Add(document.Pages.IndexOf(page), page);
            }

            foreach (var page in selectedPagesCopy)
            {
                document.Pages.Remove(page);
            }

            history.Push(snapshot);
            _telemetryDataCollector.RecordEvent("undeleteHistory", "totalEntries", "maxCount", history.Count, list => list.Count());
        }

        /// <inheritdoc/>
        public void UndeletePages(IDocument document)
        {
            if (_deleteHistories.TryGetValue(document, out PageDeletionHistory? history) && history.Count > 0)
            {
                _log?.Info($"Restoring deleted pages snapshot...");
                PageDeletionSnapshot snapshot = history.Pop();
                _telemetryDataCollector.RecordEvent(EventCategory.Page, "undelete", "pageCount", snapshot.Count);

                // Re-inserting pages at their original indices works only in ascending order. Each
                // lower page must already be back before the next one goes in. An index past the
                // end (pages were moved out since) puts the page at the end.
                foreach (var kvp in snapshot)
                {
                    // Continuing the example: after removal the pages are A C E, inserting B at 1
                    // gives A B C E, and D at 3 gives A B C D E.
                    document.Pages.Insert(Math.Min(kvp.Key, document.Pages.Count), kvp.Value);
                }
            }
        }

        /// <summary>
        /// Maps each deleted page's original index to the page; one snapshot per
        /// DeleteSelectedPages call.
        /// </summary>
        private class PageDeletionSnapshot : Dictionary<int, IPage>
        {
            public PageDeletionSnapshot() : base() { }
        }
        /// <summary>
        /// A stack of snapshots, so UndeletePages restores the most recent deletion first.
        /// </summary>
        private class PageDeletionHistory : Stack<PageDeletionSnapshot>
        {
            public PageDeletionHistory() : base() { }
        }
    }
}
