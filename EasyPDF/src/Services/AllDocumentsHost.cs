/*
 * Keeps the shared list of open documents and turns every change to it into a view switch on the
 * message hub. The main view is selected while any document is present, and the start view once
 * the list is empty. Each addition also reports the current count to telemetry, using an
 * aggregator that takes the maximum of the recorded values.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using Easy.MessageHub;
using EasyPDF.Interfaces;
using EasyPDF.Model.Enums;
using EasyPDF.Model.Messages;
using EasyPDF.Services.Telemetry;

namespace EasyPDF.Services
{
	internal class AllDocumentsHost : IAllDocumentsHost
	{
		private readonly IMessageHub _messageHub;
		private readonly ITelemetryDataCollector _telemetryDataCollector;

		public ObservableCollection<IDocument> AllDocuments { get;  } = new ObservableCollection<IDocument>();

		public AllDocumentsHost(IMessageHub messageHub, ITelemetryDataCollector telemetryDataCollector)
		{
			_messageHub = messageHub;
			_telemetryDataCollector = telemetryDataCollector;
			AllDocuments.CollectionChanged += AllDocuments_CollectionChanged;
		}

        private void AllDocuments_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
			// The view is chosen from the list's state after the change, not from the event
			// action, so a Reset and the removal of the last document both lead to the start view.
			if (AllDocuments.Any())
			{
                _messageHub.Publish<SelectView>(new SelectView(AvailableView.Main));
			}
			else
            {
                _messageHub.Publish<SelectView>(new SelectView(AvailableView.Start));
            }
			if(e.Action == NotifyCollectionChangedAction.Add)
				_telemetryDataCollector?.RecordEvent(EventCategory.Session, "totalDocuments", "maxCount", AllDocuments.Count, (col) => col.Max());
		}

	}
}
