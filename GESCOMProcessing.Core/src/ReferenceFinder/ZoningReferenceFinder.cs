/*
 * Selects document models for the "Other" ERP by asking each ZoneModel whether a file fits it. The
 * public one-argument form returns the names of all fitting models. The page form first reorders
 * Models so that models with more Reference zones whose Rupture is false come first, then returns
 * the first model that fits that page, or null. Both forms throw GESCOMException when Models is
 * empty.
 */
using PeldaRa;
using PeldaRa.Input;
using System;
using System.Collections.Generic;
using System.Linq;

namespace GESCOMProcessing.Core.ReferenceFinder
{
    public class ZoningReferenceFinder : IReferenceFinder
    {
        public List<ZoneModel> Models { get; private set; }

        public ZoningReferenceFinder()
        {
            Models = new List<ZoneModel>();
        }

        public ZoningReferenceFinder(IEnumerable<ZoneModel> models)
        {
            Models = new List<ZoneModel>(models);
        }

        public object FindReferences(string filePath)
        {
            if (Models == null || Models.Count == 0)
            {
                throw new GESCOMException("Liste des modèles pour ERP 'Other' vide ou non initialisé");
            }

            return Models
                .Where(model => model.IsValidDocument(filePath))
                .Select(model => model.Name)
                .ToList();
        }

        object IReferenceFinder.FindReferences(string filePath, int pageNbr)
        {
            if (Models == null || Models.Count == 0)
            {
                throw new GESCOMException("Liste des modèles pour ERP 'Other' vide ou non initialisé");
            }

            // Example: models with 3, 1 and 2 such zones are tried in the order 3, 2, 1; the
            // sorted list replaces Models, so the order holds for later calls too.
            Models = Models.OrderByDescending(m => m.Zones.Where(zone => zone.TypeZone == TypeZone.Reference && zone.Rupture == false).Count()).ToList();

            return Models.FirstOrDefault(model => model.IsValidDocument(filePath, pageNbr));
        }
    }
}
