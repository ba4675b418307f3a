// Part of the XNA 3.1 stand-in (stubs/Xna): GameServiceContainer.
using System;
using System.Collections.Generic;

namespace Microsoft.Xna.Framework
{
    /// <summary>
    /// This stub has no RemoveService, unlike the XNA container, so a registered service cannot be
    /// removed again.
    /// </summary>
    public class GameServiceContainer : IServiceProvider
    {
        readonly Dictionary<Type, object> services = new Dictionary<Type, object>();

        public void AddService(Type type, object provider)
        {
            if (type == null) throw new ArgumentNullException(nameof(type));
            if (provider == null) throw new ArgumentNullException(nameof(provider));
            if (!type.IsInstanceOfType(provider)) throw new ArgumentException("The provider does not implement the service type.", nameof(provider));
            if (services.ContainsKey(type)) throw new ArgumentException("A service of this type is already registered.", nameof(type));
            services.Add(type, provider);
        }

        public object GetService(Type serviceType)
        {
            if (serviceType == null) throw new ArgumentNullException(nameof(serviceType));
            return services.TryGetValue(serviceType, out object provider) ? provider : null;
        }
    }
}
