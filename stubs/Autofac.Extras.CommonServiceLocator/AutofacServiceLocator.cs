// Stand-in for Autofac.Extras.CommonServiceLocator: the service locator resolves from the container.
using System;
using System.Collections.Generic;
using System.Linq;
using CommonServiceLocator;

namespace Autofac.Extras.CommonServiceLocator
{
    public class AutofacServiceLocator : ServiceLocatorImplBase
    {
        private readonly IComponentContext container;

        public AutofacServiceLocator(IComponentContext container) => this.container = container;

        protected override object DoGetInstance(Type serviceType, string key)
            => key == null ? container.Resolve(serviceType) : container.ResolveNamed(key, serviceType);

        protected override IEnumerable<object> DoGetAllInstances(Type serviceType)
            => ((IEnumerable<object>)container.Resolve(typeof(IEnumerable<>).MakeGenericType(serviceType))).ToList();
    }
}
