/*
 * Routed event arguments that carry an exception in the public ErrorException field, which is set
 * after construction.
 */
using System;
using System.Windows;
using System.Windows.Threading;

namespace CamScan
{
    public class GifImageExceptionRoutedEventArgs : RoutedEventArgs
    {
        public Exception ErrorException;
        public GifImageExceptionRoutedEventArgs(RoutedEvent routedEvent, object obj)
            : base(routedEvent, obj)
        {
        }
    }
}
