/*
 * Wraps a Location model so the UI can bind to it and be notified of edits. Name and Path write
 * straight through to the model and raise notifications only when the value actually changes. The
 * indexing flag and the new and removed folder counts live in this view model, not in the model.
 */
using System;
using GalaSoft.MvvmLight;
using FilePort.Core.Model;

namespace Views
{
	public sealed class
	LocationViewModel
	:
	ViewModelBase
	{
		private bool indexingInProcess;
		
		private long newFolders;
		
		private long removedFolders;
		
		private Location model;

		public
		LocationViewModel(Location model)
		{
			// A null model is rejected because every model-backed property reads Model without
			// checking it.
			if (model == null) {
				throw new ArgumentNullException("model");
			}
			
			Model = model;
		}

		public Location
		Model
		{
			get {
				return model;
			}
			
			private set {
				model = value;
			}
		}
		

		public long
		Id
		{
			get {
				return Model.Id;
			}
		}
		
		public string
		Name
		{
			get {
				return Model.Name;
			}
			
			set {
				// The model takes the new value before the change is raised, so a handler reading
				// Name sees it.
				if (Model.Name != value) {
					
					Model.Name = value;
					RaisePropertyChanged("Name");
				}
			}
		}

		public string
		Path
		{
			get {
				return Model.Path;
			}
			
			set {
				if (Model.Path != value) {
					
					Model.Path = value;
					RaisePropertyChanged("Path");
					// Editing Path also raises a change for DisplayPath, so bindings on that name
					// re-read after a path edit.
					RaisePropertyChanged("DisplayPath");
				}
			}
		}
		

		public string
		PathHash
		{
			get {
				return Model.PathHash;
			}
		}
		

		public bool
		IndexingInProcess
		{
			get {
				return indexingInProcess;
			}
			
			set {
				Set(ref indexingInProcess, value);
			}
		}
		
		public long
		NewFolders
		{
			get {
				return newFolders;
			}
			
			set {
				Set(ref newFolders, value);
			}
		}
		
		public long
		RemovedFolders
		{
			get {
				return removedFolders;
			}
			
			set {
				// This is the same equality check that Set performs, so assigning an equal count
				// raises nothing.
				if (removedFolders == value) {
					return;
				}
				
				removedFolders = value;
				RaisePropertyChanged("RemovedFolders");
			}
		}
	}
}
