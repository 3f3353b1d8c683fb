// The "tests" scene (opened with `load tests`): the game's test behaviours, as a scene of their own would
// hold them. TestLoad logs what Resources finds, TestTime the frame times, TestU the repulsion from its
// target and TestRay its line of sight; Test cracks and explodes a copy of its cube (buttons "ready",
// "action"); Tests pages through the texts with colour tags (buttons btnNext, btnUp, btnShow); BattleTest
// switches to the war game.
using UnityEngine;

namespace Host
{
    public static class TestScene
    {
        public static void Build()
        {
            Make("Main Camera", typeof(Camera)).tag = "MainCamera";
            Make("TestLoad", typeof(TestLoad));
            Make("TestTime", typeof(TestTime));
            GameObject u = Make("TestU", typeof(TestU), typeof(SphereCollider));
            u.GetComponent<TestU>().target = Make("UTarget").transform;
            u.GetComponent<TestU>().target.position = new Vector3(5f, 0f, 0f);
            GameObject ray = Make("TestRay", typeof(TestRay));
            ray.GetComponent<TestRay>().target = Make("RayTarget", typeof(BoxCollider)).transform;
            ray.GetComponent<TestRay>().target.position = new Vector3(0f, 0f, 10f);

            Test test = Make("Test", typeof(Test)).GetComponent<Test>();
            GameObject cube = GameObject.CreatePrimitive(PrimitiveType.Cube);
            cube.transform.position = new Vector3(0f, 0f, 100f);
            test.objs = new[] { cube };
            Make("ready", typeof(UIButton)).GetComponent<UIButton>().onClick.Add(new EventDelegate(test.ready));
            Make("action", typeof(UIButton)).GetComponent<UIButton>().onClick.Add(new EventDelegate(test.action));

            Make("Tests", typeof(Tests));
            Make("BattleTest", typeof(BattleTest));
        }

        static GameObject Make(string name, params System.Type[] components)
        {
            return Scenes.Make(name, null, components);
        }
    }
}
