using System;
using System.Collections.Generic;
using System.Linq;

namespace Valsato.TeamSystem.Collections {

    /// <summary>
    /// Keeps items in list order, with an optional status per item keyed by the item itself. An
    /// item listed twice shares one status entry.
    /// </summary>
    public class WorkItemCollection : IList<WorkItem> {
        private List<WorkItem> _workItemList;
        private Dictionary<WorkItem, WorkItemCollectionStatus> _statusDictionnary;
        
        public WorkItemCollection() {
            _workItemList = new List<WorkItem>();
            _statusDictionnary = new Dictionary<WorkItem, WorkItemCollectionStatus>();
        }

        /// <summary>
        /// Items copied from source start with no status.
        /// </summary>
        public WorkItemCollection(IEnumerable<WorkItem> source)
        {
            _workItemList = new List<WorkItem>(source);
            _statusDictionnary = new Dictionary<WorkItem, WorkItemCollectionStatus>();
        }

        /// <summary>
        /// The clone holds the same WorkItem instances. Only items that had a status get one in the
        /// clone.
        /// </summary>
        public WorkItemCollection Clone() {
            WorkItemCollection result = new WorkItemCollection();
            WorkItemCollectionStatus etat;
            foreach (WorkItem wi in this._workItemList) {
                result.Add(wi);
                if (this._statusDictionnary.TryGetValue(wi, out etat)) {
                    result.SetStatus(wi, etat);
                }
            }
            return result;
        }

        #region IList<WorkItem> Members

        public int IndexOf(WorkItem item) {
            return _workItemList.IndexOf(item);
        }

        public void Insert(int index, WorkItem item) {
            _workItemList.Insert(index, item);
        }

        public void RemoveAt(int index) {
            // The item is read before the list removal so its status entry can be dropped with it.
            WorkItem wi = this[index];
            _statusDictionnary.Remove(wi);
            _workItemList.RemoveAt(index);
        }

        public WorkItem this[int index] {
            get {
                return _workItemList[index];
            }
            set {
                _workItemList[index] = value;
            }
        }

        #endregion

        #region ICollection<WorkItem> Members
        
        public void Add(WorkItem item) {
            _workItemList.Add(item);
        }

        /// <summary>
        /// Ajoute un WI et son status à la collection
        /// </summary>
        public void Add(WorkItem item, WorkItemCollectionStatus status) {
            // The status goes first: an item that already has one throws before it is listed twice.
            _statusDictionnary.Add(item, status);
            _workItemList.Add(item);
        }

        public void Clear() {
            _workItemList.Clear();
            _statusDictionnary.Clear();
        }

        public bool Contains(WorkItem item) {
            return _workItemList.Contains(item);
        }

        public void CopyTo(WorkItem[] array, int arrayIndex)
        {
            _workItemList.CopyTo(array, arrayIndex);
        }

        public int Count
        {
            get { return _workItemList.Count; }
        }

        public bool IsReadOnly
        {
            get { return false; }
        }

        public bool Remove(WorkItem item) {
            // Removing one occurrence of a duplicated item also drops the status the other
            // occurrence shares.
            _statusDictionnary.Remove(item);
            return _workItemList.Remove(item);
        }

        #endregion

        #region IEnumerable<WorkItem> Members

        public IEnumerator<WorkItem> GetEnumerator() {
            return _workItemList.GetEnumerator();
        }

        #endregion

        #region IEnumerable Members
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() {
            return GetEnumerator();
        }

        #endregion

        /// <summary>
        /// Applique un état à un WI de la collection
        /// </summary>
        /// <param name="wi">WorkItem non null et existant dans la liste WorkItemList</param>
        /// <param name="status">Etat du WI (Nouveau,Modifié, ou ReadOnly)</param>
        /// <exception cref="ArgumentNullException">si le WI n'est pas compris dans la collection</exception>
        public void SetStatus(WorkItem wi, WorkItemCollectionStatus status) {
            // Only items already in the list may carry a status.
            if (!_workItemList.Contains(wi)) {
                throw new ArgumentNullException("wi");
            }
            // Ajout ou modif du status
            _statusDictionnary[wi] = status;
        }

        /// <summary>
        /// Retourne le statut d'un WI, None si pas de status défini pour lui
        /// </summary>
        public WorkItemCollectionStatus GetStatus(WorkItem wi) {
            WorkItemCollectionStatus retour = WorkItemCollectionStatus.None;
            _statusDictionnary.TryGetValue(wi, out retour);
            return retour;
        }

        /// <summary>
        /// Vider le dictionnaire des états de la collection
        /// </summary>
        public void ClearStatus() {
            _statusDictionnary.Clear();
        }

        /// <summary>
        /// Retourne une liste de WI à partir de leur état
        /// </summary>
        /// <returns>liste des WI correspondant ou une liste vide</returns>
        public List<WorkItem> GetWorkItemFromStatus(WorkItemCollectionStatus status) {
            // Scans the whole list and returns matches in list order, in a new list.
            return this.Where(wi => this.GetStatus(wi) == status).ToList();
        }

        /// <summary>
        /// Retourne une collection qui représente la différence entre à gauche et à droite. Les WI
        /// du résultats sont affectés d'un Status spécifiant s'ils étaient Deleted, Added, Modified 
        /// by rapport à la collection de gauche. 
        /// </summary>
        /// <param name="leftCollection">La collection qui oriente la différence</param>
        /// <param name="rightCollection">La collection qui a été modifiée par rapport à la collection de gauche</param>
        public static WorkItemCollection Diff(WorkItemCollection leftCollection, WorkItemCollection rightCollection) {
            // Every left item starts as Deleted. A right item missing from the left is Added. When
            // the item is on both sides, the revisions decide: right newer replaces the left
            // instance and is Modified; right older keeps the left instance as Modified; equal
            // revisions give None. Example: left {A rev 3, B rev 1}, right {A rev 5, C rev 1}
            // gives A rev 5 Modified, B Deleted, C Added.
            WorkItemCollection result = new WorkItemCollection();
            Dictionary<WorkItem, WorkItemCollectionStatus> tmpDic = new Dictionary<WorkItem, WorkItemCollectionStatus>();
            // On copie les éléments de la collection de gauche dans un dictionnaire dont l'état sera mis à "Deleted"
            foreach (WorkItem leftWi in leftCollection) {
                // An item present twice in the left collection makes Dictionary.Add throw here.
                tmpDic.Add(leftWi, WorkItemCollectionStatus.Deleted);
            }
            WorkItem tmpWi;
            foreach (WorkItem rightWi in rightCollection) {
                tmpWi = (from wi in tmpDic.Keys where wi.Uri == rightWi.Uri select wi).FirstOrDefault();
                if (tmpWi == null) {
                    tmpDic.Add(rightWi, WorkItemCollectionStatus.Added);
                }
                else {
                    // Removing and re-adding stores the right instance, since assigning through
                    // the indexer would keep the left key.
                    if (tmpWi.Revision < rightWi.Revision) {
                        tmpDic.Remove(tmpWi);
                        tmpDic.Add(rightWi, WorkItemCollectionStatus.Modified);
                    }
                    else if (tmpWi.Revision > rightWi.Revision) {
                        tmpDic[tmpWi] = WorkItemCollectionStatus.Modified;
                    }
                    else {
					    tmpDic[tmpWi] = WorkItemCollectionStatus.None;
                    }
                }
            }
            // On référence les WI dans le dictionnaire des status et on les ajoute à la collection 
            // du résultat
            foreach (var kvpItem in tmpDic) {
                result.Add(kvpItem.Key, kvpItem.Value);
            }
            return result;
        }

		/// <summary>
		/// Only the order changes; statuses stay with their items.
		/// </summary>
		public void Reverse() 
		{
			_workItemList.Reverse();
		}
    }

	/// <summary>
	/// Status of a work item in a collection; None is the zero value.
	/// </summary>
	public enum WorkItemCollectionStatus
	{
		None,
		Added,
		Modified,
		Deleted
	}
}
