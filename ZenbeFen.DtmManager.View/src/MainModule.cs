/*
 * Module startup for the view layer. Construction publishes the injected localizer on the global
 * ApplicationContext, and Initialize starts the region controllers in order of their OrderHint.
 */
using System.Collections.Generic;
using System.Linq;
using ZenbeFen.DtmManager.Environment.Interfaces;
using ZenbeFen.DtmManager.Environment.Modularity;
using ZenbeFen.DtmManager.View.Controllers;

namespace ZenbeFen.DtmManager.View
{
    public class MainModule : IModule
    {
        private readonly ICollection<BaseRegionController> _Controllers;

        public MainModule(ILocalizer localizer, ICollection<BaseRegionController> controllers)
        {
            _Controllers = controllers;

            ApplicationContext.Instance.Localizer = localizer;
        }

        public void Initialize()
        {
            InitializeControllers();

        }

        private void InitializeControllers()
        {
            // OrderBy sorts ascending and is stable, so controllers with lower hints start first
            // and equal hints keep the collection's order.
            foreach (var controller in _Controllers.OrderBy(x => x.OrderHint)) controller.Initialize();
        }
    }
}
