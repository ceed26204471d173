using System;
using InsteonCategory = AlveMex.Data.InsteonCategory;

namespace AlveMex.Communication
{
    internal class InsteonVariable : BaseDeviceVariable
    {
        public InsteonCategory Category => (InsteonCategory)Data.Category;
        public string Identifier => Data.Identifier;
        public string Attribute => Data.Attribute;
        public new Data.InsteonVariable Data => base.Data as Data.InsteonVariable;

        public InsteonVariable(Data.InsteonVariable data) : base(data) { }

        /// <summary>
        /// Status is offered only for non-scene variables that name an attribute; scenes and
        /// attribute-less entries always return false.
        /// </summary>
        public override bool providesStatus()
        {
            // if scene type, then response will never say what it's state is, so we can't use status
            // if it's a scene without any attributes, we need to assume it's never used as a toggle and can't send status commands anyway
            if (this.Category != InsteonCategory.scene && !string.IsNullOrEmpty(this.Attribute))
                return true;

            return false;
        }
    }
}
