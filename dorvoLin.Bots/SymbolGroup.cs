/*
 * Wraps symbol group records from the TraderAPI group collection in the same way as the symbol
 * wrappers. SymbolGroups fills a new TSymbolGroup through GetItem or GetById and returns a
 * SymbolGroup around it, or null when the call fails or the record looks empty.
 */
namespace dorvoLin.Bots
{
    public class SymbolGroup
    {
        TraderAPI.TSymbolGroup mSymbolGroup;
        public int SymbolGroupId { get { return mSymbolGroup.SymbolGroupId; } }
        public string Name { get { return mSymbolGroup.Name; } }
        public string Description { get { return mSymbolGroup.Description; } }
        public string TradeMode { get { return mSymbolGroup.TradeMode; } }

        public SymbolGroup(TraderAPI.TSymbolGroup value)
        {
            mSymbolGroup = value;
        }
    }

    public class SymbolGroups
    {
        readonly TraderAPI.ISymbolGroups m_APISymbolGroups;
        public int Count { get { return m_APISymbolGroups.Count; } }

        public SymbolGroup this[int itemIndex]
        {
            get
            {
                TraderAPI.TSymbolGroup symbolGroup = new TraderAPI.TSymbolGroup();
                // Here an empty record is detected by a negative SymbolGroupId rather than an
                // empty name; an id of 0 passes and yields a group.
                if (m_APISymbolGroups.GetItem(itemIndex, ref symbolGroup) != TraderAPI.ErrorType.Success
                    || symbolGroup.SymbolGroupId < 0)
                    return null;
                return new SymbolGroup(symbolGroup);
            }
        }

        public SymbolGroups(TraderAPI.ISymbolGroups symbolGroups)
        {
            m_APISymbolGroups = symbolGroups;
        }

        /// <summary>
        /// Searches by group id, not by position, so Find(3) and this[3] can return different
        /// groups.
        /// </summary>
        public SymbolGroup Find(int id)
        {
            TraderAPI.TSymbolGroup symbolGroup = new TraderAPI.TSymbolGroup();
            if (m_APISymbolGroups.GetById(id, ref symbolGroup) != TraderAPI.ErrorType.Success || symbolGroup.SymbolGroupId < 0)
                return null;
            return new SymbolGroup(symbolGroup);
        }
    }
}
