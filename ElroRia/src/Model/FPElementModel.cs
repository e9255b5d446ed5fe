/*
 * Base for all elements, adding an Id and a numeric CategoryId to FPCheckableModel.
 */
using DorneVex.Model;
using ElroRia.Utils.Objects;

namespace ElroRia.Model
{
    public class FPElementModel : FPCheckableModel
    {
        public Id Id { get; set; }
        public int CategoryId { get; set; }
    }
}
