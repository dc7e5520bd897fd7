/*
 * Derives WebMethods from WebMethodsBase, adding only a constructor that calls base().
 */
using ModuleShared;

namespace SpaceEngineersModule
{
    class WebMethods : WebMethodsBase
    {
        public WebMethods() : base()
        {
        }
    }
}
