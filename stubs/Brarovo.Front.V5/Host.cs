// Front stand-in: what API version 5 publishes, and how it names each fault.
using System;
using Brarovo.Front.Api.V5.Exceptions;
using Brarovo.Front.Api.Ipc;
using Brarovo.Front.Model;

namespace Brarovo.Front.Service
{
    public static class Host
    {
        public static Version ContractVersion => typeof(IPluginHostingService).Assembly.GetName().Version;

        public static MarshalByRefObject CreatePluginHostingService(Restaurant restaurant)
        {
            FaultSinkProvider.Translators[typeof(IPluginHostingService).Assembly] = Translate;
            FaultSinkProvider.Translators[typeof(Host).Assembly] = Translate;
            return new PluginHostingService(new ServiceProvider(new OperationService(restaurant), new NotificationService(restaurant)));
        }

        private static Exception Translate(Fault fault)
        {
            switch (fault.Kind)
            {
                case FaultKind.Authentication:
                    return new AuthenticationException(fault.Message);
                case FaultKind.ConstraintViolation:
                    return new ConstraintViolationException(fault.Message);
                case FaultKind.PermissionDenied:
                    return new PermissionDeniedException(fault.Message);
                case FaultKind.EntityNotFound:
                    return new EntityNotFoundException(fault.Message);
                case FaultKind.EntityUsing:
                    return new EntityUsingException(fault.Message);
                case FaultKind.CannotAddInactiveProduct:
                    return new CannotAddInactiveProductException(fault.Message);
                case FaultKind.PaymentTypeConfiguration:
                    return new PaymentTypeConfigurationException(fault.Message);
                case FaultKind.PaymentActionFailed:
                    return new PaymentActionFailedException(fault.Message);
                default:
                    return new InvalidOperationException(fault.Message);
            }
        }
    }
}
