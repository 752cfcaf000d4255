/*
 * Issues a request to /game/setup whose ShouldFakeTimeout answer is fixed by the constructor flag
 * for the lifetime of the instance.
 */
namespace Alsanor.DiamondDash.Backend.Calls {
    public class TestTimeoutCall : BackendCall {
        private readonly bool _fakeTimeout;
        
        public TestTimeoutCall(bool fakeTimeout) {
            _fakeTimeout = fakeTimeout;
        }
        
        public override string BasePath => "/game/setup";
        public override bool Mergable => false;
        public override bool ShouldMock => false;
        public override bool ShouldFakeTimeout => _fakeTimeout;
    }
}
