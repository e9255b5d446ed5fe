/*
 * Groups a list of faces under one integer category id.
 */
using System.Collections.Generic;


namespace ZenmeTec.ViewModels.Objects
{
    internal class HElement
    {
        public int CategoryId { get; set; }

        public List<HFace> Faces { get; set; }
    }
}
