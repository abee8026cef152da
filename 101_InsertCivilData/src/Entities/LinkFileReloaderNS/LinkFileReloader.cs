/*
 * Reloads a link file inside one transaction and refreshes the list box and stored data only if
 * the reload succeeds; otherwise the transaction is rolled back and the view is left as it was.
 */
namespace InsertCivilData.Entities.LinkFileReloaderNS
{
	using Autodesk.Revit.DB;
	using InsertCivilData.Common;
	using InsertCivilData.Entities.MainViewItemNS;
	using InsertCivilData.Entities.MultilangManagerNS;
	using InsertCivilData.Entities.Views.ExternalCivilDataViewNS.MVVM.VIewModel;
	using InsertCivilData.IoC;

	internal class LinkFileReloader : ILinkFileReloader
	{
		public void Reload(Document doc, LinkFile linkFile, string path)
		{
			using Transaction tr = new(doc);
			tr.Start(Data.TransactionNamePrefix + IoCContainer
				.ResolveMain<IMultiLangManager>()
				.GetValue(MultiLangKey.TransactionReload));
			// Captured before reloading so the items shown beforehand can be removed from the list
			// box afterwards.
			var oldLinkElements = linkFile.LinkElements;
			bool isReloaded = linkFile.ReloadLinkFile(doc, path);
			if (!isReloaded)
			{
				tr.RollBack();
				return;
			}

			ViewModelManager.RemoveItemsFromBox(oldLinkElements);
			ViewModelManager.AddItemsFromExistingLinkFile(linkFile);
			ViewModelManager.ResetStorageAndItemsInListBox(doc);
			ViewModelManager.ResetDisplayStyleInStorage(doc);
			tr.Commit();
		}
	}
}
